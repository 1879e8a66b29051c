/*
 * Builds strings for TextMesh Pro labels: colour and tag markup, left and right text overlapped on
 * one row, dot-leader lines of a set width, and number formatting. All builders share one static
 * StringBuilder and rely on it being empty when they start, which ToStringAndReset restores before
 * each returns.
 */
using System;
using System.Text;

namespace Game.Util {
public static class TextUtil {
  public const string TEXT_DEFAULT = "FFFFFFFF";
	public const string TEXT_RIBBON_HIGHLIGHT = "FFA500FF";   // orange to look like ribbon

	public const string TEXT_DISABLED_COLOR = "808080FF";  // Gray
	public const string TEXT_DISABLED_MOVEIN = "B0B0B0FF";  // Gray but brighter

	static StringBuilder _sb = new StringBuilder();

	public static string MakeFixedWidthLine(string left, string right, int linesize, char separator = '.', int padding = 1) {
		var selfwidth = left.Length + right.Length;
		// Dots fill what remains after both texts and a space on each side; for example, "HP" and
		// "10" in width 10 with padding 1 give 10 - (4 + 2) = 4 dots, so the result is "HP ....
		// 10".
		var lendots = Math.Max(0, linesize - (selfwidth + 2*padding));

		_sb.Append(left);
		// A space is dropped when there is no room, so lines that are too long grow past linesize
		// rather than being cut.
		if (selfwidth < linesize - 1)
			_sb.Append(' ');

		_sb.Append(separator, lendots);

		if (selfwidth < linesize)
			_sb.Append(' ');
		_sb.Append(right);

		return _sb.ToStringAndReset();
	}


	// Center column is just left-aligned at given offset.
	public static string MakeThreeColumnLine(string left, string center, string right, int centercol, int linesize, char separator = '.', int padding = 1) {
		// The first line pads left and center out to centercol, and that result becomes the left
		// part of the full-width line.
		var tmp = MakeFixedWidthLine(left, center, centercol, separator, padding);
		var result = MakeFixedWidthLine(tmp, right, linesize, separator, padding);
		return result;
	}

	public static string ColorifyTextMesh(this string text, string color, bool apply = true) {
		if (apply) {
			_sb.Append("<color=#");
			_sb.Append(color);
			_sb.Append(">");
			_sb.Append(text);
			_sb.Append("</color>");
			return _sb.ToStringAndReset();
		} else {
			return text;
		}
	}

	public static string PrependTag(string tag, string text) {
		_sb.Append("<");
		_sb.Append(tag);
		_sb.Append("/>");
		_sb.Append(text);
		return _sb.ToStringAndReset();
	}


	public static string WrapWithTag(string tag, string text) {
		_sb.Append("<");
		_sb.Append(tag);
		_sb.Append(">");
		_sb.Append(text);
		_sb.Append("</");
		_sb.Append(tag);
		_sb.Append(">");
		return _sb.ToStringAndReset();
	}

	public static string MakeDoubleLine(string left, string right) {
		// A near-zero line height draws the right-aligned second line over the first, so both
		// texts share one visual row.
		_sb.Append("<line-height=0.001>");
		_sb.Append(left);
		_sb.Append("\n\r<align=right>");
		_sb.Append(right);
		_sb.Append("</align></line-height>");
		return _sb.ToStringAndReset();
	}


	public static string FormatWithPrecision(float value, int decimals) {
		if (decimals == 0) {
			// The cast truncates toward zero, so 2.7 gives "2" and -2.7 gives "-2".
			return ((int)value).ToString();
		}

		return value.ToString("F" + decimals);
	}

	public static string FormatAsIntOrWithPrecision(this float value, int decimals = 1) {
		// Whole values print with no decimals, so 3.0 gives "3", while 3.14 with one decimal gives
		// "3.1".
		bool isInt = value == Math.Round(value);
		return isInt ? value.ToString() : FormatWithPrecision(value, decimals);
	}
}

}
