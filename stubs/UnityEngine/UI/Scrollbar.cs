// Stand-in for the Unity engine's UI: Scrollbar keeps a value in [0, 1] (snapped to
// numberOfSteps) and its handle size, and fires onValueChanged when the value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

		private float _value;
		private float _size = 0.2f;

		public int numberOfSteps { get; set; }

		public float value
		{
			get
			{
				float v = _value;
				if (numberOfSteps > 1) { v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1); }
				return v;
			}
			set { Set(value, true); }
		}

		public float size
		{
			get { return _size; }
			set { _size = Mathf.Clamp01(value); }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float old = value;
			_value = Mathf.Clamp01(input);
			if (sendCallback && old != value) { onValueChanged.Invoke(value); }
		}
	}
}
