/*
 * Front end for saved games and the player's preference files. Initialize creates the save-game
 * provider and the PlayerPreferences. It then sets how SION prints later output. Save, load,
 * delete and listing calls wrap the provider and turn failures into logged warnings with false or
 * null results. A save is the SION text of a SaveFile's hashtable, stored under its ID with a
 * screenshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using MideTra.SION;
using MideTra.Util;
using MideTra.Services;
using MideTra.Serializer;
using UnityEngine;
using System.Text.RegularExpressions;

using Game.Services.Filesystem;

namespace Game.Services
{
	public class SaveLoadService : IService
	{
		/// <summary>
		/// True only between Initialize and Release.
		/// </summary>
		public bool initialized { get { return _handler != null && player != null; } }
		
		DefaultSaveGameProvider   _handler = null;
		
		public PlayerPreferences       player { get; private set; }
		/// <summary>
		/// Reads 0 before initialization and after release.
		/// </summary>
		public int  sessionNumber {get {return player != null ? player.prefs.stats.session : 0;}}
		public bool isFirstSession {get{return sessionNumber == 1;}}
		
		public SaveLoadService() { }

		#region IService implementation

		public void Initialize()
		{
			_handler = new DefaultSaveGameProvider();
			_handler.Initialize();

			player = new PlayerPreferences();
			player.Initialize();

			// These print settings apply to every later SION.Print call, including game saves and
			// preference saves.
			SION.PrintSettings.MaxFloatDoubleDecimalDigits = 4;
			SION.PrintSettings.IndentSpaces = 1;
		}

		public void Release()
		{
			player.Release();
			player = null;
			
			_handler.Release();
			_handler = null;
		}

		#endregion

		#region Game Saving/Loading

		public List<FileInfo> GetSaveFiles()
		{
			try { return _handler.GetSaveFiles(); }
			catch(Exception e)
			{
				Logger.Warning("Failed to get files: " + e);
				return null;
			}
		}

		public void DeleteGame(string id)
		{
			try
			{
				_handler.DeleteGame(id);
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to delete file " + id + ", " + e);
			}
		}

		public bool SaveGame(SaveFile savefile, byte[] image)
		{
			try
			{
				// The hashtable is stored as SION text next to the image under the same ID.
				string savedata = SION.Print(savefile.data);
				return _handler.SaveGameAndScreenshot(savefile.id, savedata, image);
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to save file " + savefile.id + ", " + e);
			}
			return false;
		}

		public SaveFile LoadGame(string id)
		{
			try
			{
				string savedata = _handler.LoadGame(id);
				var parsed = SION.Parse(savedata);
				// If the parsed text is not a Hashtable, the SaveFile's data is null.
				SaveFile sf = new SaveFile(id, parsed as Hashtable);
				return sf;
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to load file " + id + ", " + e);
			}
			return null;
		}

		public Texture2D LoadScreenshot(string id)
		{
			try
			{
				return _handler.LoadScreenshot(id);
			}
			catch(System.Exception )
			{
				// Failures here return null without logging.
				return null;
			}
		}

		public bool GameExists(string id)
		{
			try
			{
				return _handler.GameExists(id);
			}
			catch(Exception e)
			{
				Logger.Warning("Failed to retrieve existence of file " + id + ", " + e);
				return false;
			}
		}
		
		#region Anonymous Game Saving/Loading
		
		public bool SaveImage(string name, byte[] image)
		{
		    return _handler.SaveScreenshot(name, image);
		}

		#endregion

		#endregion

		/// <summary>
		/// Replaces each listed punctuation character with an underscore, so "My Tower: v2.0"
		/// becomes "My Tower_ v2_0"; spaces and letters stay as they are.
		/// </summary>
		static Regex fileex = new Regex(@"[@#$%^&*=+~?!\|/\\?:;,.<>\""]");
		public string NormalizeSaveID(string id)
		{
			return fileex.Replace(id, "_");
		}
	}
}
