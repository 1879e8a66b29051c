/*
 * The first holder pushed from the Start button; as a top-level holder it moves the main menu
 * aside. New Game and Tutorials push further holders, while Scenarios opens a popup instead.
 */
using Game.Screens;
using Game.Services;
using Game.UI.Session;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Menu
{
	public class TopLevelHolder : MainMenuHolder
	{
		public TopLevelHolder(MainMenuDialog menu): base(UIPrefab.MenuTopLevel, menu) {}

		protected override bool _toplevel => true;

		protected override void InitializeGameObject()
		{
			base.InitializeGameObject();

			UIUtil.GetButton(_cards, "New Game/Button").onClick.SetListener(() =>
				PushToMenu(new NewGameHolder(_menu)));
			// Opens a popup rather than pushing a holder, so the stack is unchanged.
			UIUtil.GetButton(_cards, "Scenarios/Button").onClick.SetListener(() =>
				serv.dialogs.AddPopup(new ScenarioMapsPopup()));
			UIUtil.GetButton(_cards, "Tutorials/Button").onClick.SetListener(() =>
				PushToMenu(new TutorialsHolder(_menu)));

			// flash the tutorial button on the user's first trip through
			if(serv.saveload.isFirstSession && !_seen)
			{
				// The pulse goes on both the card and its button so all their text pulses. _seen
				// limits this to once per run, independent of the Start-button flag in
				// MainMenuDialog.
				var pulse = UIUtil.GetChild(_cards, "Tutorials").AddComponent<MainMenuPulse>();
				pulse.Show();
				var nextpulse = UIUtil.GetChild(_cards, "Tutorials/Button").AddComponent<MainMenuPulse>();
				nextpulse.Show();
				_seen = true;
			}
		}

		private static bool _seen; // pulse the tutorial button once on the first time through
	}
}
