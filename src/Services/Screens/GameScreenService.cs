/*
 * The stack of game screens (main menu, load game, session...): pushing a screen deactivates the
 * one below it, popping it activates that one again. It also relays the session's life events
 * to the services that follow them; Starting is sent just before ContextManagersInitStarting.
 */
using Game.Screens;
using MideTra.Collections;
using MideTra.Util;

namespace Game.Services.Screens
{
	public class GameScreenService : SmartStack<GSBase>
	{
		public enum SessionEvent
		{
			Starting,
			ContextManagersInitStarting,
			ContextManagersInitCompleted,
			ContextManagersReleaseStarting,
			ContextManagersReleaseCompleted
		}

		public Listeners<SessionEvent> OnSessionEvent { get; private set; }

		public GameScreenService()
		{
			OnSessionEvent = new Listeners<SessionEvent>();
		}

		public void OnSessionChange(SessionEvent evt)
		{
			if (evt == SessionEvent.ContextManagersInitStarting)
			{
				OnSessionEvent.Invoke(SessionEvent.Starting);
			}
			OnSessionEvent.Invoke(evt);
		}
	}
}
