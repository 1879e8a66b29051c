// Stand-in for the Unity engine's UI: Dropdown keeps its options and the chosen index; setting
// value shows that option's text in the caption and fires onValueChanged when it changes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

			public string text { get; set; }
			public Sprite image { get; set; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		private List<OptionData> _options = new List<OptionData>();
		private int _value;
		private Text _captionText;

		public List<OptionData> options
		{
			get { return _options; }
			set { _options = value; RefreshShownValue(); }
		}

		// The label showing the chosen option: the Text of the "Label" child, as in the standard
		// dropdown; the child is made when the object has none.
		public Text captionText
		{
			get
			{
				if (_captionText == null)
				{
					var label = transform.Find("Label");
					if (label == null)
					{
						label = new GameObject("Label").transform;
						label.SetParent(transform, false);
					}
					_captionText = label.GetComponent<Text>() ?? label.gameObject.AddComponent<Text>();
				}
				return _captionText;
			}
			set { _captionText = value; }
		}

		public Image captionImage { get; set; }

		public int value
		{
			get { return _value; }
			set { Set(value, true); }
		}

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		private void Set(int input, bool sendCallback)
		{
			int v = System.Math.Max(0, System.Math.Min(input, _options.Count - 1));
			if (_value == v) { return; }
			_value = v;
			RefreshShownValue();
			if (sendCallback) { onValueChanged.Invoke(_value); }
		}

		public void RefreshShownValue()
		{
			var data = _options.Count > 0 && _value >= 0 && _value < _options.Count ? _options[_value] : null;
			captionText.text = data != null && data.text != null ? data.text : "";
			if (captionImage != null) { captionImage.sprite = data != null ? data.image : null; }
		}

		public void AddOptions(List<OptionData> options)
		{
			_options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (var s in options) { _options.Add(new OptionData(s)); }
			RefreshShownValue();
		}

		public void AddOptions(List<Sprite> options)
		{
			foreach (var s in options) { _options.Add(new OptionData(s)); }
			RefreshShownValue();
		}

		// The option list is never shown open, so there is nothing to close.
		public void Hide()
		{
		}
	}
}
