/*
 * Loads, holds and saves two player files: preferences, which hold stats, game settings and
 * enabled mods, and gameplay progress, which holds medals, hints, tutorials and seen packs. Each
 * file goes through its own provider, named "prefs" and "gameplay". A file that is missing or
 * unreadable is replaced with fresh defaults. On every start the session counter is raised and
 * both files are written back at once. The privacy-policy helpers keep their flag in the progress
 * file's one-time hints.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using MideTra.SION;

using Game.Util;
using Game.Services.Platform;

namespace Game.Services.Filesystem
{
	public class UserStats
	{
		public int session = 0;
		/// <summary>
		/// A short random identifier made from the first 8 characters of a new GUID; it is kept
		/// across sessions once the preferences file is saved.
		/// </summary>
		public string uuid = Guid.NewGuid().ToString().Substring(0, 8);
		public List<string> iapcache = new List<string>();

		/// <summary>
		/// True only on the first start, because Initialize raises the counter from 0 to 1 before
		/// anything reads it.
		/// </summary>
		public bool IsFirstSession { get { return session == 1; } }
	}

	public class PreferencesFile
	{
		public UserStats   stats;
		public GamePreferences  game;
		public Dictionary<string, bool> enabledmods;

		public PreferencesFile()
		{
			stats = new UserStats();
			game = new GamePreferences();
			enabledmods = new Dictionary<string, bool>();
		}
	}
	
	public class GameplayProgressFile
	{
		public Dictionary<string, bool> medals;
		public Dictionary<string, bool> onetimehints;
		public Dictionary<string, int> tutorials;
		public List<PackID> packsseen;

		public GameplayProgressFile()
		{
			medals = new Dictionary<string, bool>();
			onetimehints = new Dictionary<string, bool>();
			tutorials = new Dictionary<string, int>();
			packsseen = new List<PackID>();
		}
	}

	public class SaveFile
	{
		public string id;
		public Hashtable data;

		public SaveFile(string id, Hashtable data)
		{
			this.id = id;
			this.data = data;
		}
	}

	public class PlayerPreferences
	{
		private DefaultPreferencesProvider _prefshandler = null;
		private DefaultPreferencesProvider _progresshandler = null;

		public PreferencesFile prefs { get; private set; }
		public GameplayProgressFile progress { get; private set; }

		public PlayerPreferences() { }

		public void Initialize()
		{
			_prefshandler = new DefaultPreferencesProvider( "prefs" );
			_prefshandler.Initialize();
			
			_progresshandler = new DefaultPreferencesProvider( "gameplay" );
			_progresshandler.Initialize();

			prefs = new PreferencesFile();
			if(Exists(_prefshandler))
			{
				// Returns null on any read or parse failure, so the defaults created above stay in
				// place.
				PreferencesFile lprefs = ForceReload<PreferencesFile>(_prefshandler);
				if(lprefs != null)
					prefs = lprefs;
			}
			
			progress = new GameplayProgressFile();
			if (Exists(_progresshandler))
			{
				GameplayProgressFile lprog = ForceReload<GameplayProgressFile>(_progresshandler);
				if(lprog != null)
					progress = lprog;
			}

			// Raised after loading and saved right away, so a first launch writes a session of 1.
			++prefs.stats.session;

			SavePrefs();
			SaveProgress();
		}
		
		public void Release()
		{
			prefs = null;
			_prefshandler.Release();
			_prefshandler = null;
			progress = null;
			_progresshandler.Release();
			_progresshandler = null;
		}

		private bool Exists(DefaultPreferencesProvider handler)
		{
		    try { return handler.PrefsExists(); }
		    catch(Exception e)
		    {
		        Logger.Warning("Failed to access preferences: " + e);
				return false;
		    }
		}
		
		public bool SavePrefs()
		{
            return Save<PreferencesFile>(prefs, _prefshandler);
		}
		
		public bool SaveProgress()
		{
		    return Save<GameplayProgressFile>(progress, _progresshandler);
		}

		private static bool Save<T>(T data, DefaultPreferencesProvider handler)
		{
			// Catches calls made after DeletePrefs or Release have cleared the data.
			if(data == null)
			{
				// Whoa shouldn't happen.
				Logger.Warning("Can't save missing preferences, was this called after shutdown?");
				return false;
			}

			try
			{
				// Objects are turned into the serializer's generic form, then printed as SION text
				// for the provider.
				object serialized = Game.serv.serializer.Serialize(data);
				string strdata = SION.Print(serialized);

				return handler.SavePrefs(strdata);
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to save preferences: " + e);
			}

			return false;
		}

	    private static T ForceReload<T>(DefaultPreferencesProvider handler) where T : class
	    {
	        try
	        {
	            // Exceptions from loading, parsing or deserializing are all logged, and null is
	            // returned.
	            string strdata = handler.LoadPrefs();
	            object sion = SION.Parse(strdata);
	            return Game.serv.serializer.Deserialize<T>(sion);
	        }
	        catch(Exception e)
	        {
	            Logger.Warning("Failed to load preferences: " + e);
	        }
	        return null; // return type will dictate what kind of "null" this is
	    }

		public void DeletePrefs()
		{
			try
			{
				_prefshandler.DeletePrefs();
				// Cleared only after the delete succeeds; SavePrefs then returns false until prefs
				// is set again.
				prefs = null;
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to delete preferences: " + e);
			}
		}


		/// <summary>
		/// Stored among the one-time hints, so it is saved and loaded with the gameplay progress.
		/// </summary>
		const string PPOL_PROGRESS_KEY = "_ppol";

		public bool ShouldShowPolicy()
		{
			// The policy is shown only when the settings require it and the flag has not been set.
			return Game.settings.isPrivacyPolicyRequired && !WasPolicySeen();
		}
		public bool WasPolicySeen()
		{
			bool seen = DictionaryUtil.FindOrDefault(progress.onetimehints, PPOL_PROGRESS_KEY, false);
			return seen;
		}
		public void MarkPolicyAsSeen(bool seen)
		{
			// Saved at once, so the flag survives even if the game exits before the next save.
			progress.onetimehints[PPOL_PROGRESS_KEY] = seen;
			SaveProgress();
		}
	}
}
