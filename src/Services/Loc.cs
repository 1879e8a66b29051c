  /*
   * Static helpers that build localized strings by composing lookup keys and passing name-value
   * replacement pairs, such as "x" with a formatted value, to the localization service. Most calls
   * go through instance, which must be assigned before use, while a few go through Game.serv.loc.
   * Enum values become lowercase key segments through per-enum name caches. Numbers and times are
   * formatted from the player's saved number and time preferences before substitution.
   */
  using System;
  using System.Globalization;
  using System.Text;
  using Game.Services.Filesystem;
  using Game.Session.Board;
  using Game.Session.Entities.Components;
  using Game.Session.Entities.Data;
  using Game.Session.Sim;
  using Game.Util;
  using MideTra.Math;
  
  // Loc is the global locator for the localization service
  namespace Game.Services {
      public class Loc {
          public static string Get(string key) {
              return instance.GetValue(key);
          }
  
          public static string Get(string key, IRandom rng) {
              return instance.GetValue(key, rng);
          }
  
          public static string Get(string key, params object[] replacements) {
              return instance.GetValue(key, replacements);
          }
  
          public static string Get(string key, IRandom rng, params object[] replacements) {
              return instance.GetValue(key, rng, replacements);
          }
  
          // Get the pluralized version of a string based on the count.
          // Looks up "key.count" first (e.g. tower.success.1 = "1 tower is built")
          // and falls back to "key" (e.g. tower.success = "N towers are built.")
          // when no count-specific entry exists.
          public static string GetPluralized(string key, int count, params object[] replacements) {
              // Builds the counted key in the shared buffer: key "ui.size.tiles" with count 3
              // gives "ui.size.tiles.3", and the same replacements apply whichever key is chosen.
              _sb.Append(key);
              _sb.Append(".");
              _sb.Append(count);
              string countedKey = _sb.ToStringAndReset();
  
              string keyToUse = instance.HasKey(countedKey) ? countedKey : key;
              return instance.GetValue(keyToUse, replacements);
          }
  
          public static string MoneyAda(Money amount) {
              // Format a number according to the user's number preferences.
              string num = FormatNumber((int)amount);
              // The amount goes through Money's int conversion before formatting, so it is grouped
              // like any other whole number.
              return Get("ui.money.ada", "x", num);
          }
  
          public static string Money(Money amount) {
              // Format a number according to the user's number preferences.
              string num = FormatNumber((int)amount);
              return Get("ui.withicon.money", "x", num);
          }
  
          /// <summary>
          /// Takes an already formatted string and substitutes it unchanged.
          /// </summary>
          public static string Money(string num) {
              return Get("ui.withicon.money", "x", num);
          }
  
          public static string Area(int tiles) {
              string num = FormatNumber(tiles);
              return GetPluralized("ui.size.tiles", tiles, "x", num);
          }
  
          /// <summary>
          /// Uses the same key as Area, so widths and areas read alike.
          /// </summary>
          public static string Width(int tiles) {
              string num = FormatNumber(tiles);
              return GetPluralized("ui.size.tiles", tiles, "x", num);
          }
  
          public static string Height(int floors) {
              string num = FormatNumber(floors);
              return GetPluralized("ui.size.floors", floors, "x", num);
          }
  
          public static string Percentage(float fraction) {
              // Math.Round uses banker's rounding by default, so 0.125 gives 12 while 0.456 gives
              // 46.
              int num = (int)Math.Round(fraction * 100);
              return Get("ui.percentage", "x", num.ToString());
          }
  
          /// <summary>
          /// Without a count this picks the singular form through "peeptype.&lt;name&gt;.1" when
          /// that key exists.
          /// </summary>
          public static string Peep(PeepType type, int count = 1) {
              string key = "peeptype." + _peepTypeCache.ToCachedString(type);
              return GetPluralized(key, count);
          }
  
          public static string PeepThought(PeepThought thought, IRandom random) {
              return Game.serv.loc.GetValue("peep.thought." + _peepThoughtCache.ToCachedString(thought), random);
          }
  
          public static string PeepThought(PeepThought thought) {
              return Get("peep.thought." + _peepThoughtCache.ToCachedString(thought));
          }
  
          /// <summary>
          /// Returns null when no hotel-specific thought exists, leaving the choice of a fallback
          /// to the caller.
          /// </summary>
          public static string PeepThoughtHotelOrNull(PeepThought thought, IRandom random) {
              string key = "peep.hotelthought." + _peepThoughtCache.ToCachedString(thought);
              return Game.serv.loc.HasKey(key) ? Game.serv.loc.GetValue(key, random) : null;
          }
  
          public static string UtilityName(RangeType type) {
              string key = "ui." + _taskTypeCache.ToCachedString(type);
              return Get(key);
          }
  
          public static string UtilityIcon(RangeType type) {
              string key = "ui.icon." + _taskTypeCache.ToCachedString(type);
              return Get(key);
          }
  
          public static string FormatNumber(int value) {
              NumberFormatInfo format = Game.serv.saveload.player.prefs.game.GetCurrentNumberFormat();
              // The "n" format adds group separators and as many decimals as the format's
              // NumberDecimalDigits.
              return value.ToString("n", format);
          }
  
          public static string LanguageName(string id) {
              return Game.serv.loc.GetValue("lang." + id);
          }
  
          public static string TimeFromHourOfDay(float hourofday) {
              int hour = (int)hourofday;
              // Minutes are truncated, so 13.75 gives 13 and 45, and 9.999 gives 59 rather than
              // rounding up to the next hour.
              int minute = (int)((hourofday - hour) * 60);
              string minStr = minute.ToString("00", CultureInfo.InvariantCulture);
  
              GamePreferences prefs = Game.serv.saveload.player.prefs.game;
              if (prefs.timeformat == GamePreferences.TimeFormatting.Time24h) {
                  string hourStr = hour.ToString(CultureInfo.InvariantCulture);
                  return Get("ui.time.24", "h", hourStr, "m", minStr);
              } else {
                  // In 12-hour mode 13.75 becomes pm with hour 1, and 0.5 becomes am with hour 12,
                  // since hour 0 is shown as 12.
                  bool am = hour < 12;
                  string txt = am ? "ui.time.am" : "ui.time.pm";
                  int hour12h = am ? hour : hour - 12;
                  hour12h = hour12h == 0 ? 12 : hour12h;
                  string hourStr = hour12h.ToString(CultureInfo.InvariantCulture);
                  return Get(txt, "h", hourStr, "m", minStr);
              }
          }
  
          public static string TimeRange(float hfrom, float hto) {
              return Get("ui.timerange", "x", TimeFromHourOfDay(hfrom), "y", TimeFromHourOfDay(hto));
          }
  
          /// <summary>
          /// Returns hours:minutes with invariant digits and no hour cap: 135.5 gives "2:15" and
          /// 1500 gives "25:00".
          /// </summary>
          public static string TimeSpanMinutes(float minutes) {
              int hours = (int)(minutes / 60.0f);
              int mins = (int)(minutes - hours * 60.0f);
              return hours.ToString(CultureInfo.InvariantCulture)+":"+mins.ToString("D2", CultureInfo.InvariantCulture);
          }
  
          public static LocalizationService instance { get; internal set; }
          /// <summary>
          /// One buffer reused for every pluralized key, so GetPluralized builds keys without a new
          /// builder per call.
          /// </summary>
          private static StringBuilder _sb = new StringBuilder();
  
          // We can reduce garbage created by hashing the ToString on the enums
          private static ItemToNameCache<PeepType> _peepTypeCache = new ItemToNameCache<PeepType>(type => (int)type, type => Enum.GetName(typeof(PeepType), type).ToLowerInvariant());
          /// <summary>
          /// Each of these caches maps an enum value by its int cast to the lowercase enum name
          /// used as a key segment.
          /// </summary>
          private static ItemToNameCache<PeepThought> _peepThoughtCache = new ItemToNameCache<PeepThought>(type => (int)type, type => Enum.GetName(typeof(PeepThought), type).ToLowerInvariant());
          private static ItemToNameCache<RangeType> _taskTypeCache = new ItemToNameCache<RangeType>(type => (int)type, type => Enum.GetName(typeof(RangeType), type).ToLowerInvariant());
      }
  }
