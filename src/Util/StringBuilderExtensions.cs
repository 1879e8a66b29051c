/*
 * StringBuilder helpers for taking the built text while clearing the builder for reuse, and for
 * adding blank lines only after some content exists.
 */
using System.Text;

namespace Game.Util {

	public static class StringBuilderExtensions {
		/// <summary>Returns the current string and resets the <c>StringBuilder</c></summary>
		public static string ToStringAndReset(this StringBuilder sb) {
			var str = sb.ToString();
			sb.Length = 0;
			return str;
		}

		public static void AppendLinesIfNotEmpty(this StringBuilder sb, int count) {
			if (sb.Length > 0) {
				for (var i = 0; i < count; i++)
					sb.AppendLine();
			}
		}

		public static void AppendLine(this StringBuilder sb, string text, int countNewlines) {
			sb.Append(text);
			// Newlines follow only if the builder holds text by now; for example, AppendLine("",
			// 2) on an empty builder adds nothing.
			sb.AppendLinesIfNotEmpty(countNewlines);
		}
	}
}
