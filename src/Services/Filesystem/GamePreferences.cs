/*
 * The player's game options kept in the preferences file: music and sound volumes, autosave,
 * language, time and number formats, overlay colours and remapped keys (null while the default
 * keys are used).
 */
using System.Collections.Generic;
using System.Globalization;
using Game.Services.Input;

namespace Game.Services.Filesystem
{
	public class GamePreferences
	{
		public enum TimeFormatting
		{
			Time12h = 0,
			Time24h = 1
		}

		public enum NumberFormatting
		{
			CommaPeriod = 0,	// 1,234,567
			PeriodComma = 1,	// 1.234.567
			Space = 2			// 1 234 567
		}

		public enum OverlayColors
		{
			Default = 0,
			ColorBlind = 1
		}

		public static readonly List<TimeFormatting> ALL_TIME_FORMATS = new List<TimeFormatting> {
			TimeFormatting.Time12h, TimeFormatting.Time24h
		};

		/// <summary>
		/// Each entry pairs a digit-group separator with a decimal separator, and Space uses a
		/// comma for decimals.
		/// </summary>
		public static readonly Dictionary<NumberFormatting, NumberFormatInfo> ALL_NUMBER_FORMATS = new Dictionary<NumberFormatting, NumberFormatInfo> {
			{ NumberFormatting.CommaPeriod, MakeNumberFormat(",", ".") },
			{ NumberFormatting.PeriodComma, MakeNumberFormat(".", ",") },
			{ NumberFormatting.Space, MakeNumberFormat(" ", ",") },
		};

		public static readonly List<OverlayColors> ALL_OVERLAYS = new List<OverlayColors> {
			OverlayColors.Default, OverlayColors.ColorBlind
		};

		public float music = 1f;
		public float sfx = 1f;
		public bool autosave = true;
		public string langid = null;
		public TimeFormatting timeformat = TimeFormatting.Time12h;
		public NumberFormatting numformat = NumberFormatting.CommaPeriod;
		public OverlayColors overlaycolors = OverlayColors.Default;
		public KeyMapper keymapper = null;

		public NumberFormatInfo GetCurrentNumberFormat()
		{
			NumberFormatInfo format;
			// A numformat with no entry, such as a value cast from an out-of-range number like
			// (NumberFormatting)5, falls back to CommaPeriod instead of making the indexer throw.
			return ALL_NUMBER_FORMATS.TryGetValue(numformat, out format) ? format : ALL_NUMBER_FORMATS[NumberFormatting.CommaPeriod];
		}

		private static NumberFormatInfo MakeNumberFormat(string group, string dec)
		{
			// The invariant culture's NumberFormat is read-only, so it is cloned before the
			// separators are set, because setting them on the original would throw.
			var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			format.NumberGroupSeparator = group;
			format.NumberDecimalSeparator = dec;
			// With zero decimal digits the "N" format rounds to whole numbers, so 1234567.8 prints
			// as "1 234 568" under Space and as "1.234.568" under PeriodComma.
			format.NumberDecimalDigits = 0;
			return format;
		}
	}
}
