// Stand-in for the Unity engine's UI: Slider keeps a value clamped to [minValue, maxValue]
// (rounded when wholeNumbers) and fires onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		private float _minValue = 0f;
		private float _maxValue = 1f;
		private bool _wholeNumbers;
		private float _value;

		public float minValue
		{
			get { return _minValue; }
			set { if (_minValue != value) { _minValue = value; Set(_value, true); } }
		}

		public float maxValue
		{
			get { return _maxValue; }
			set { if (_maxValue != value) { _maxValue = value; Set(_value, true); } }
		}

		public bool wholeNumbers
		{
			get { return _wholeNumbers; }
			set { if (_wholeNumbers != value) { _wholeNumbers = value; Set(_value, true); } }
		}

		public virtual float value
		{
			get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
			set { Set(value, true); }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private float ClampValue(float input)
		{
			float v = Mathf.Clamp(input, _minValue, _maxValue);
			if (_wholeNumbers) { v = Mathf.Round(v); }
			return v;
		}

		/// <summary>
		/// Unity also moves the fill and handle here; this stub only stores the value and fires the
		/// event.
		/// </summary>
		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (_value == newValue) { return; }
			_value = newValue;
			if (sendCallback) { onValueChanged.Invoke(newValue); }
		}
	}
}
