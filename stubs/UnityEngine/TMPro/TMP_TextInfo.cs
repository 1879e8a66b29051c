// Stand-in for TextMesh Pro: what the text holds once its rich-text tags are read: the visible
// characters, their lines, and the links.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TMPro
{
	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int linkCount;
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

		// The visible text (tags removed), line by line.
		internal string[] lines = new string[0];

		private static readonly Regex Tag = new Regex("<(/?)([a-zA-Z-]+)(?:=\"?([^\">]*)\"?)?[^>]*>");

		internal static TMP_TextInfo Parse(TMP_Text component, string text)
		{
			var info = new TMP_TextInfo { textComponent = component };
			var visible = new StringBuilder();
			var links = new List<TMP_LinkInfo>();
			var open = new Stack<TMP_LinkInfo>();
			int pos = 0;
			foreach (Match m in Tag.Matches(text))
			{
				visible.Append(text, pos, m.Index - pos);
				pos = m.Index + m.Length;
				// Other tags are simply dropped, so <br> breaks no line here, unlike TMP.
				if (m.Groups[2].Value.ToLowerInvariant() != "link") { continue; }
				if (m.Groups[1].Value != "/")
				{
					open.Push(new TMP_LinkInfo {
						textComponent = component,
						linkId = m.Groups[3].Value,
						linkTextfirstCharacterIndex = visible.Length
					});
				}
				else if (open.Count > 0)
				{
					var link = open.Pop();
					link.linkTextLength = visible.Length - link.linkTextfirstCharacterIndex;
					link.linkText = visible.ToString(link.linkTextfirstCharacterIndex, link.linkTextLength);
					links.Add(link);
				}
			}
			visible.Append(text, pos, text.Length - pos);
			info.characterCount = visible.Length;
			// Only '\n' splits lines here; TMP also wraps them at the rect's width.
			info.lines = visible.ToString().Split('\n');
			links.Sort((a, b) => a.linkTextfirstCharacterIndex.CompareTo(b.linkTextfirstCharacterIndex));
			info.linkInfo = links.ToArray();
			info.linkCount = links.Count;
			return info;
		}
	}
}
