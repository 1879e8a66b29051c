/*
 * Holds the strings of the current language and looks them up by key. The languages are listed
 * in StreamingAssets/Localization/Languages.sion ({ languages: [ "en", ... ] }) and each one's
 * strings are in Localization/<id>.sion: a table of key to string, or to a list of variants from
 * which a random one is picked (nested tables are read as dotted keys). "{name}" in a string is
 * replaced by the value given for name; in patterns, "#key" words are replaced by a random
 * variant of that key. Initialize loads the English strings, then the player's saved language (or
 * the first one), and sends when it has arrived; a key that the language lacks shows its English text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Game.Util;
using MideTra.Math;
using MideTra.Util;

namespace Game.Services
{
	public class LocalizationService : AbstractSender, IAsyncService
	{
		public const string FOLDER = "Localization/";
		public const string LANGUAGES_FILE = FOLDER + "Languages";

		/// <summary>
		/// Ids of the languages that have a strings file, in menu order.
		/// </summary>
		public static List<string> allLanguages { get; private set; } = new List<string>();

		private Dictionary<string, List<string>> _strings = new Dictionary<string, List<string>>();
		private Dictionary<string, List<string>> _english = new Dictionary<string, List<string>>();
		private bool _ready;

		public string currentLanguage { get; private set; }
		public int currentLangIndex { get { return allLanguages.IndexOf(currentLanguage); } }

		public Listeners OnLanguageChanged { get; private set; }

		public void Initialize()
		{
			Loc.instance = this;
			OnLanguageChanged = new Listeners();
			_ready = false;
			SteamingAssetsUtil.LoadAndParseSION(LANGUAGES_FILE, OnLanguagesLoaded);
		}

		public void Release()
		{
			OnLanguageChanged.Clear();
			_strings.Clear();
			if (Loc.instance == this)
			{
				Loc.instance = null;
			}
		}

		private void OnLanguagesLoaded(Hashtable data)
		{
			allLanguages = new List<string>();
			var list = (data != null) ? data["languages"] as ArrayList : null;
			if (list != null)
			{
				foreach (var id in list)
				{
					allLanguages.Add(id.ToString());
				}
			}
			if (allLanguages.Count == 0)
			{
				Logger.Error("No languages listed in " + LANGUAGES_FILE);
				allLanguages.Add("en");
			}

			var saved = Game.serv.saveload.player.prefs.game.langid;
			SteamingAssetsUtil.LoadAndParseSION(FOLDER + "en", en =>
			{
				if (en != null)
				{
					AddStrings(_english, null, en);
				}
				SwitchAndLoadLanguage(saved != null && allLanguages.Contains(saved) ? saved : allLanguages[0]);
			});
		}

		/// <summary>
		/// Loads the language's strings; once they arrive they replace the current ones and
		/// OnLanguageChanged is invoked.
		/// </summary>
		public void SwitchAndLoadLanguage(string lang)
		{
			SteamingAssetsUtil.LoadAndParseSION(FOLDER + lang, data => OnLanguageLoaded(lang, data));
		}

		private void OnLanguageLoaded(string lang, Hashtable data)
		{
			var strings = new Dictionary<string, List<string>>(_english);
			if (data != null)
			{
				AddStrings(strings, null, data);
			}
			else
			{
				Logger.Error("Failed to load language " + lang);
			}
			_strings = strings;
			currentLanguage = lang;

			if (!_ready)
			{
				_ready = true;
				Send();
			}
			else
			{
				OnLanguageChanged.Invoke();
			}
		}

		private static void AddStrings(Dictionary<string, List<string>> strings, string prefix, Hashtable table)
		{
			foreach (DictionaryEntry entry in table)
			{
				string key = prefix == null ? entry.Key.ToString() : prefix + "." + entry.Key;
				var sub = entry.Value as Hashtable;
				var list = entry.Value as ArrayList;
				if (sub != null)
				{
					AddStrings(strings, key, sub);
				}
				else if (list != null)
				{
					var variants = new List<string>();
					foreach (var v in list)
					{
						variants.Add(v == null ? string.Empty : v.ToString());
					}
					strings[key] = variants;
				}
				else
				{
					strings[key] = new List<string> { entry.Value == null ? string.Empty : entry.Value.ToString() };
				}
			}
		}

		// lookups .................................

		public bool HasKey(string key)
		{
			return key != null && _strings.ContainsKey(key);
		}

		/// <summary>
		/// The string for key (its first variant), or the key itself when neither the language nor
		/// English has it.
		/// </summary>
		public string GetValue(string key)
		{
			return GetValue(key, (IRandom)null);
		}

		/// <summary>
		/// A random variant of the key's strings (the first one without a random generator).
		/// </summary>
		public string GetValue(string key, IRandom rng)
		{
			if (key == null)
			{
				return string.Empty;
			}
			List<string> variants;
			if (!_strings.TryGetValue(key, out variants) || variants.Count == 0)
			{
				return key;
			}
			if (rng == null || variants.Count == 1)
			{
				return variants[0];
			}
			return variants[(int)(rng.Generate() % (uint)variants.Count)];
		}

		/// <summary>
		/// Replacements come in pairs of name and value: ("x", 5) turns "{x}" into "5".
		/// </summary>
		public string GetValue(string key, params object[] replacements)
		{
			return Replace(GetValue(key), replacements);
		}

		public string GetValue(string key, IRandom rng, params object[] replacements)
		{
			return Replace(GetValue(key, rng), replacements);
		}

		private static string Replace(string text, object[] replacements)
		{
			if (replacements == null || replacements.Length < 2)
			{
				return text;
			}
			var sb = new StringBuilder(text);
			for (int i = 0; i + 1 < replacements.Length; i += 2)
			{
				var value = replacements[i + 1];
				sb.Replace("{" + replacements[i] + "}", value == null ? string.Empty : value.ToString());
			}
			return sb.ToString();
		}

		private static readonly Regex PATTERN_WORD = new Regex(@"#[A-Za-z0-9_\-\.]+");
		private const int MAX_PATTERN_DEPTH = 8;

		/// <summary>
		/// A random variant of the key with each "#key" word in it replaced, in turn, by a random
		/// variant of that key (words without strings stay as they are).
		/// </summary>
		public string GetPattern(string key, IRandom rng)
		{
			return ExpandPattern(GetValue(key, rng), rng, 0);
		}

		private string ExpandPattern(string text, IRandom rng, int depth)
		{
			if (depth >= MAX_PATTERN_DEPTH || text.IndexOf('#') < 0)
			{
				return text;
			}
			return PATTERN_WORD.Replace(text, m => HasKey(m.Value) ? ExpandPattern(GetValue(m.Value, rng), rng, depth + 1) : m.Value);
		}

		/// <summary>
		/// Writes every key and its strings to the log.
		/// </summary>
		public void DebugDumpLoc()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Localization " + currentLanguage + ": " + _strings.Count + " keys");
			foreach (var kv in _strings)
			{
				sb.Append(kv.Key).Append(" = ").AppendLine(string.Join(" | ", kv.Value.ToArray()));
			}
			Logger.Log(sb.ToString());
		}
	}
}
