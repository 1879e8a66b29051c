// Stand-in for the Unity engine's UI: Toggle keeps isOn, fires onValueChanged when it changes, and
// lets its ToggleGroup switch the others off. An active toggle is a member of its group.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		private bool _isOn;
		private ToggleGroup _group;

		public ToggleGroup group
		{
			get { return _group; }
			set { SetToggleGroup(value, true); }
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (_group != null) { _group.UnregisterToggle(this); }
			if (setMemberValue) { _group = newGroup; }
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (_isOn) { newGroup.NotifyToggleOn(this); }
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(_group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		public bool isOn
		{
			get { return _isOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (_isOn == value) { return; }
			_isOn = value;
			if (_group != null && _group.isActiveAndEnabled && IsActive())
			{
				if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
				{
					_isOn = true;
					_group.NotifyToggleOn(this, sendCallback);
				}
			}
			// When the group forces this toggle back on, this stub fires nothing, unlike Unity,
			// which fires onValueChanged with true whenever sendCallback is set.
			if (sendCallback && _isOn == value)
			{
				onValueChanged.Invoke(_isOn);
			}
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) { return; }
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) { return; }
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}
}
