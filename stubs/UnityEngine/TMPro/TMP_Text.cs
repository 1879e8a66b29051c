// Stand-in for TextMesh Pro: TMP_Text keeps its text; nothing is drawn. textInfo holds
// the links (<link="id">...</link>) found in the text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		private string _text = "";
		private TMP_TextInfo _textInfo;

		public virtual string text
		{
			get { return _text; }
			set
			{
				_text = value ?? "";
				_textInfo = null;
			}
		}

		public void SetText(string text)
		{
			this.text = text;
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				if (_textInfo == null) { _textInfo = TMP_TextInfo.Parse(this, _text); }
				return _textInfo;
			}
		}

		// the visible text, without its rich-text tags
		public string GetParsedText()
		{
			return string.Join("\n", textInfo.lines);
		}

		public void ForceMeshUpdate()
		{
			_textInfo = null;
		}
	}
}
