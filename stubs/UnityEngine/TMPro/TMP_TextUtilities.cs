// Stand-in for TextMesh Pro: finds the link under a screen point. Nothing is laid out, so the text
// is taken as its lines spread evenly over the rect's height, and each line's characters spread
// evenly over the rect's width (as wide as the longest line).
using UnityEngine;

namespace TMPro
{
	public static class TMP_TextUtilities
	{
		// The index in textInfo.linkInfo of the link at position, or -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			var info = text.textInfo;
			var rt = text.rectTransform;
			if (info.linkCount == 0 || rt == null) { return -1; }

			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			if (camera != null)
			{
				for (int i = 0; i < 4; i++) { corners[i] = camera.WorldToScreenPoint(corners[i]); }
			}
			float xmin = corners[0].x, ymin = corners[0].y, xmax = corners[2].x, ymax = corners[2].y;
			if (position.x < xmin || position.x >= xmax || position.y <= ymin || position.y > ymax) { return -1; }

			int longest = 1;
			foreach (var l in info.lines) { longest = Mathf.Max(longest, l.Length); }
			int row = Mathf.Min(info.lines.Length - 1, (int)((ymax - position.y) / (ymax - ymin) * info.lines.Length));
			int col = (int)((position.x - xmin) / (xmax - xmin) * longest);
			if (col >= info.lines[row].Length) { return -1; }

			int index = col;
			for (int i = 0; i < row; i++) { index += info.lines[i].Length + 1; }
			for (int i = 0; i < info.linkCount; i++)
			{
				var link = info.linkInfo[i];
				if (index >= link.linkTextfirstCharacterIndex && index < link.linkTextfirstCharacterIndex + link.linkTextLength) { return i; }
			}
			return -1;
		}
	}
}
