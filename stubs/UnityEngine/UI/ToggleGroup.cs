// Stand-in for the Unity engine's UI: ToggleGroup keeps at most one of its toggles on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		public void RegisterToggle(Toggle toggle)
		{
			if (!_toggles.Contains(toggle)) { _toggles.Add(toggle); }
		}

		public void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		/// <summary>
		/// Unlike Unity, which throws for a toggle not in the group, this stub accepts any toggle.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			foreach (var t in _toggles.ToArray())
			{
				if (t == toggle) { continue; }
				if (sendCallback) { t.isOn = false; }
				else { t.SetIsOnWithoutNotify(false); }
			}
		}

		public bool AnyTogglesOn()
		{
			return _toggles.Any(t => t != null && t.isOn);
		}

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (var t in _toggles.ToArray())
			{
				if (sendCallback) { t.isOn = false; }
				else { t.SetIsOnWithoutNotify(false); }
			}
			allowSwitchOff = old;
		}
	}
}
