/*
 * Dispatches key presses to the pushed keyboard handlers once per frame. Handlers are asked in
 * order of priority (HighestModalDialog first; among equals, the latest pushed first). Each one
 * runs the callbacks of its triggered keys, then its fallthrough mode decides whether the
 * handlers below it are asked too.
 */
using System.Collections.Generic;
using System.Linq;
using MideTra.Services;

namespace Game.Services.Input
{
	public class KeyboardService : IUpdateService
	{
		private List<IKeyboardHandler> _handlers;

		/// <summary>
		/// The keys of the remappable actions: the player's saved keys, or the defaults.
		/// </summary>
		public KeyMapper keymapper { get; private set; }

		public void Initialize()
		{
			_handlers = new List<IKeyboardHandler>();
			var saved = Game.serv.saveload.player.prefs.game.keymapper;
			keymapper = saved != null ? saved.Clone() : KeyMapper.MakeDefaults();
		}

		public void Release()
		{
			_handlers.Clear();
			_handlers = null;
			keymapper = null;
		}

		public void PushHandler(IKeyboardHandler handler)
		{
			if (!_handlers.Contains(handler))
			{
				_handlers.Add(handler);
			}
		}

		public void RemoveHandler(IKeyboardHandler handler)
		{
			_handlers.Remove(handler);
		}

		public void Update()
		{
			if (_handlers.Count == 0)
			{
				return;
			}

			// a snapshot, since callbacks push and remove handlers
			var ordered = _handlers
				.Select((handler, index) => new { handler, index })
				.Where(e => e.handler.GetKeyHandler() != null)
				.OrderBy(e => (int)e.handler.GetKeyHandler().priority)
				.ThenByDescending(e => e.index)
				.Select(e => e.handler)
				.ToList();

			foreach (var handler in ordered)
			{
				var kh = handler.GetKeyHandler();
				if (kh == null)
				{
					continue;
				}

				bool processed = false;
				var keys = kh.keyhandlers;
				if (keys != null)
				{
					foreach (var key in keys.ToList())
					{
						if (key.IsTriggered(keymapper))
						{
							processed = true;
							if (key.callback != null)
							{
								key.callback();
							}
						}
					}
				}

				var fallthrough = kh.fallthrough;
				if (fallthrough == KeyboardHandler.Fallthrough.Never ||
					(fallthrough == KeyboardHandler.Fallthrough.OnlyIfNotProcessed && processed))
				{
					break;
				}
			}
		}
	}
}
