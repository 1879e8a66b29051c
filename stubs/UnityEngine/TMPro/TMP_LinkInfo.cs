// Stand-in for TextMesh Pro: one link of a text, its id and the visible characters it covers.
namespace TMPro
{
	public struct TMP_LinkInfo
	{
		public TMP_Text textComponent;
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;

		internal string linkId;
		internal string linkText;

		public string GetLinkID()
		{
			return linkId ?? string.Empty;
		}
	}
}
