// Stand-in for the Unity engine's UI: Text keeps its string and style; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string _text = "";

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}
	}
}
