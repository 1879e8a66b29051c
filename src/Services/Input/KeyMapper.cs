/*
 * Maps the remappable key actions to keys. MakeDefaults gives the standard keys; a mapper that
 * differs from them is kept in the player's preferences.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Services.Input
{
	/// <summary>
	/// Maps each remappable action to a key through the bindings list, and falls back to the
	/// DEFAULTS table for an action that has no binding. MakeDefaults fills the list with one
	/// binding per default, SetKey adds or overwrites a binding, and GetKey reads the first binding
	/// found for an action. IsSameAsDefaults compares the key each default action resolves to.
	/// Clone copies every binding into a new object, so editing the copy leaves the source
	/// unchanged.
	/// </summary>
	public class KeyMapper
	{
		public class Binding
		{
			public KeyAction action;
			public KeyCode key;
		}

		/// <summary>
		/// SetKey keeps one binding per action, but the list is public. If an action appears twice,
		/// GetKey and SetKey use only the first entry.
		/// </summary>
		public List<Binding> bindings = new List<Binding>();

		private static readonly Dictionary<KeyAction, KeyCode> DEFAULTS = new Dictionary<KeyAction, KeyCode> {
			{ KeyAction.HideUI, KeyCode.F1 },
			{ KeyAction.ShowGround, KeyCode.Home },
			{ KeyAction.Quicksave, KeyCode.F5 },
			{ KeyAction.SpeedPauseToggle, KeyCode.Space },
			{ KeyAction.SpeedStandard, KeyCode.Alpha1 },
			{ KeyAction.SpeedFast, KeyCode.Alpha2 },
			{ KeyAction.CameraUp, KeyCode.W },
			{ KeyAction.CameraDown, KeyCode.S },
			{ KeyAction.CameraLeft, KeyCode.A },
			{ KeyAction.CameraRight, KeyCode.D },
			{ KeyAction.CameraZoomIn, KeyCode.E },
			{ KeyAction.CameraZoomOut, KeyCode.Q },
			{ KeyAction.CameraUpSnap, KeyCode.UpArrow },
			{ KeyAction.CameraDownSnap, KeyCode.DownArrow },
			{ KeyAction.CameraLeftSnap, KeyCode.LeftArrow },
			{ KeyAction.CameraRightSnap, KeyCode.RightArrow },
			{ KeyAction.CameraZoomInSnap, KeyCode.Equals },
			{ KeyAction.CameraZoomOutSnap, KeyCode.Minus },
		};

		public static KeyMapper MakeDefaults()
		{
			var mapper = new KeyMapper();
			foreach (var kv in DEFAULTS)
			{
				mapper.bindings.Add(new Binding { action = kv.Key, key = kv.Value });
			}
			return mapper;
		}

		public KeyCode GetKey(KeyAction action)
		{
			var binding = bindings.Find(b => b.action == action);
			if (binding != null)
			{
				return binding.key;
			}
			KeyCode key;
			// An action with no binding and no default resolves to KeyCode.None, which
			// KeyInput.IsTriggered treats as never pressed.
			return DEFAULTS.TryGetValue(action, out key) ? key : KeyCode.None;
		}

		public void SetKey(KeyAction action, KeyCode key)
		{
			var binding = bindings.Find(b => b.action == action);
			if (binding == null)
			{
				bindings.Add(new Binding { action = action, key = key });
			}
			else
			{
				binding.key = key;
			}
		}

		public bool IsSameAsDefaults()
		{
			foreach (var kv in DEFAULTS)
			{
				// Only actions in DEFAULTS are checked, so an extra binding for any other action
				// never counts as a difference. Example: after SetKey(CameraUp, UpArrow), GetKey
				// gives UpArrow instead of W, so the result is false.
				if (GetKey(kv.Key) != kv.Value)
				{
					return false;
				}
			}
			return true;
		}

		public KeyMapper Clone()
		{
			var mapper = new KeyMapper();
			foreach (var b in bindings)
			{
				// New Binding objects are needed because SetKey changes a found binding in place,
				// which would otherwise alter the source's bindings too.
				mapper.bindings.Add(new Binding { action = b.action, key = b.key });
			}
			return mapper;
		}
	}
}
