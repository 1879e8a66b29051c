using System;
using Game.Services.Platform;
using UnityEngine;

/// <summary>
/// This class contains application settings that are not global to all applications. These should either be hardcoded or retrieved from somewhere
/// </summary>
namespace Game
{
	public class GameSettings
	{
		// Build string
		public readonly string build = "v20190114";

		// Demo Build
		public const bool IsDemoBuild = false;

		// Encoded version number (a * 1000000 + b * 1000 + c)
		public readonly uint version = 1000012;

		private readonly BuildType _buildtype = BuildType.Release;
		public Nullable<DateTime> expiration;

		// URLS used for store links and support
		public const string ITUNES_STORE_ID = "YOUR_ITUNES_STORE_ID";
		public const string GPLAY_APP_ID = "YOUR_GPLAY_APP_ID";
		public const string MIDETRA_URL = "http://www.studio.example";
		public const string QUATETRO_URL = "http://publisher.example/";
		public const string SOCIAL_FACEBOOK_URL = "https://www.facebook.com/examplestudio";
		public const string SOCIAL_TWITTER_URL = "http://www.twitter.com/example_studio";
		public const string SOCIAL_WWW_URL = "http://www.studio.example/highrise/";
		public const string REMOTE_SETTINGS = "http://static.studio.example/mver.txt";

		// An enum for the different build types
		public enum BuildType
		{
			Debug,
			Release
		}
		public GameSettings()
		{
		}

		// Return back the full a a.b.c version string
		public string GetVersionString()
		{
			// we encode the version as a * 1000^2 + b * 1000 + c
			// so to get back a.b.c we must first figure out remainders of c and b before dividing
			uint c = (version % 1000);
			uint b = ((version / 1000) % (1000));
			uint a = (version / (1000 * 1000));

			return String.Format("{0}.{1}.{2}", a, b, c);
		}

		// Returns the full version string in format of a.b.c.build
		public string GetVersionAndBuildString()
		{
			string ver = GetVersionString();
			return String.Format("{0}.{1}", ver, build);
		}

		// PROPERTIES ///////////////////////////////////////////////////////

		public bool isMobile
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Shows the menu option to report a bug.
		/// </summary>
		public bool showFeedbackOption
		{
			get { return false; }
		}
		/// <summary>
		/// Shows the button to quit the game.
		/// </summary>
		public bool showQuitButton
		{
			get {return !isMobile;}
		}
		/// <summary>
		/// Tells whether cheats are enabled or not.
		/// </summary>
		public bool cheatsEnabled
		{
			get {return _buildtype == BuildType.Debug;}
		}
		/// <summary>
		/// Allows the trailer to zoom and different kind of tweaks
		/// </summary>
		public bool trailerCameraControlsEnabled
		{
			get {return _buildtype == BuildType.Debug;}
		}

		public bool isRelease
		{
			get { return _buildtype == BuildType.Release; }
		}
		/// <summary>
		/// Tells whether the game is expired (demo version).
		/// </summary>
		public bool isExpired
		{
			get {
				if (expiration == null) {
					return false;
				}
				return DateTime.Compare (DateTime.Now, (DateTime)expiration) > 0;
			}
		}
		public bool isEPHotelsEnabled()
		{
			return Game.serv.iap.handler.IsOwned(PackID.EPHotels);
		}
		public bool isPrivacyPolicyRequired
		{
			get {
				return false;
			}
		}
		/// <summary>
		/// Tells if we are running the UnityEditor.
		/// </summary>
		public bool isEditor
		{
			get {return false;}
		}
	}
}
