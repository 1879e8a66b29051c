// Stand-in for the Unity engine's UI: InputField keeps its text (cut to characterLimit), fires
// onValueChanged when the text changes, and onEndEdit when editing ends.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, ISubmitHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		private string _text = "";
		private int _characterLimit;

		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }

		public bool isFocused { get; private set; }

		public int characterLimit
		{
			get { return _characterLimit; }
			set { _characterLimit = Mathf.Max(0, value); text = _text; }
		}

		public string text
		{
			get { return _text; }
			set { SetText(value, true); }
		}

		private void SetText(string value, bool sendCallback)
		{
			string v = value ?? "";
			if (_characterLimit > 0 && v.Length > _characterLimit) { v = v.Substring(0, _characterLimit); }
			if (_text == v) { return; }
			_text = v;
			if (textComponent != null) { textComponent.text = v; }
			if (sendCallback) { onValueChanged.Invoke(_text); }
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) { return; }
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (!isFocused) { return; }
			isFocused = false;
			onEndEdit.Invoke(_text);
		}

		/// <summary>
		/// Submit ends editing in this stub, firing onEndEdit when focused; Unity's InputField
		/// instead starts editing on a later frame when not yet focused.
		/// </summary>
		public virtual void OnSubmit(BaseEventData eventData)
		{
			DeactivateInputField();
		}
	}
}
