/*
 * One key binding of a keyboard handler: a key (or a remappable key action), when it counts
 * (pressed, held or released this frame) and the callback to run.
 */
using System;
using UnityEngine;

namespace Game.Services.Input
{
	public class KeyInput
	{
		public enum PressType
		{
			Pressed,	// went down this frame
			Held,		// is down
			Released	// went up this frame
		}

		public readonly KeyCode key;
		public readonly KeyAction action;
		public readonly PressType type;
		public readonly Action callback;

		public KeyInput(KeyCode key, Action callback, PressType type = PressType.Pressed)
		{
			this.key = key;
			this.action = KeyAction.None;
			this.callback = callback;
			this.type = type;
		}

		public KeyInput(KeyAction action, Action callback, PressType type = PressType.Pressed)
		{
			this.key = KeyCode.None;
			this.action = action;
			this.callback = callback;
			this.type = type;
		}

		/// <summary>
		/// The key this binding listens to: its own key, or the one the mapper gives its action.
		/// </summary>
		public KeyCode GetKey(KeyMapper mapper)
		{
			return action == KeyAction.None ? key : mapper.GetKey(action);
		}

		public bool IsTriggered(KeyMapper mapper)
		{
			var code = GetKey(mapper);
			if (code == KeyCode.None)
			{
				return false;
			}
			switch (type)
			{
				case PressType.Held: return UnityEngine.Input.GetKey(code);
				case PressType.Released: return UnityEngine.Input.GetKeyUp(code);
				default: return UnityEngine.Input.GetKeyDown(code);
			}
		}
	}
}
