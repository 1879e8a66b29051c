/*
 * Keeps the music and UI sound players in step with the player's preferences and the game state.
 * Initialize finds both players in the scene and applies the saved volumes. Every frame, Update
 * compares the camera's orthographic size with the previous frame. When the size changes, or the
 * game clock crosses a minute, each track's volume is recomputed from the hour, the camera height
 * and the zoom. Release drops both references, which makes Update return early.
 */
using UnityEngine;
using Assets.Code.Music;
using Game.Services.Filesystem;
using Game.Session.Entities;

namespace Game.Services
{
	public class AudioService : MideTra.Services.IUpdateService
	{
		public bool initialized { get; private set; }
		private MusicPlayer _player = null;
		private UIEffectsMixer _uisfx = null;
		/// <summary>
		/// Each track number serves as a key into the audio settings' track table and as a track
		/// index on the music player.
		/// </summary>
		private readonly int[] TRACKS = new int[]{ 1, 2, 3, 4, 5, 6, 7, 8 };

		private float _lastOrtho;
		private float _currentOrtho;
		private bool _cameraOrthoChanged;
		
		public AudioService()
		{
		}
		
		public void Initialize()
		{
			var go = GameObject.Find("MusicPlayer");
			_player = (go != null) ? go.GetComponent<MusicPlayer>() : null;
			if(_player != null)
			{
				GamePreferences prefs = Game.serv.saveload.player.prefs.game;
				if (prefs != null)
				{
					_player.SetMusicVolume(prefs.music);
					_player.SetSFXVolume(prefs.sfx);
				}
				
				// Start all the tracks
				global::Game.Util.TimerUtil.RunNextFrame(()=>{
					// Runs one frame later rather than inside Initialize.
					_player.StartAllTracks();
				});
			}
			else
				Logger.Error("Failed to find the music player singleton");
			
			go = GameObject.Find("UI FX All");
			_uisfx = (go != null) ? go.GetComponent<UIEffectsMixer>() : null;
			if(_uisfx == null)
				Logger.Error("Failed to find the UI SFX singleton");
			
			// Set even when either player is missing; callers that reach the player directly must
			// cope with a null reference.
			initialized = true;
		}
		
		public void Release()
		{
			initialized = false;

			_uisfx = null;
			_player = null;
		}
		
		public void Update()
		{
			// Adjust the music volume according to the current zoom level
			if(_player == null)
				return;
			
			// On the first frame this compares against the default 0, so any nonzero size counts
			// as a change and the volumes are set right away.
			_lastOrtho = _currentOrtho;
			_currentOrtho = Game.serv.camera.main.orthographicSize;
			_cameraOrthoChanged = (_lastOrtho != _currentOrtho);

			// Periodically update the volume of the game's music tracks
			if (Game.ctx != null && (_cameraOrthoChanged || Game.ctx.clock.DidMinuteChangeOnLastFrame()))
				AdjustMusicVolume();
		}
		
		public float GetMusicVolume()
		{
			return _player.GetMusicVolume();
		}
		
		public void SetMusicVolume(float volume)
		{
			_player.SetMusicVolume(volume);
		}
		
		public float GetSFXVolume()
		{
			return _player.GetSFXVolume();
		}
		
		public void SetSFXVolume(float volume)
		{
			_player.SetSFXVolume(volume);
		}
		
		private void AdjustMusicVolume()
		{
			float global = Game.serv.saveload.player.prefs.game.music;
			var settings = Game.serv.globals.settings.audio;
			float cameraOrtho = Game.serv.camera.main.orthographicSize;
			float zoomScale = settings.musiczoomvolume.Eval(cameraOrtho);
			float hour = Game.ctx.clock.currentHourOfDayF;
			// The camera height is converted from world units to grid cells before it is handed to
			// each track filter.
			float cameraY = Game.serv.camera.main.transform.position.y / Session.Board.Grid.CELLSIZE.y;
			
			foreach(int track in TRACKS)
			{
				var filt = settings.musictracks[track];
				float trackAdjustment = filt.GetTrackVolume(hour, cameraY);
				// The factors multiply: a track filter of 0.5, a music preference of 0.8 and a
				// zoom factor of 0.6 give 0.5 × 0.8 × 0.6 = 0.24.
				float newVol = trackAdjustment * global * zoomScale;
				_player.SetVolume(track, newVol);
			}
		}
		
		public void PlayUISFX(UIEffectType fx)
		{
			// A None effect and a missing mixer are both ignored without logging.
			if(fx == UIEffectType.None || _uisfx == null)
				return;
			
			_uisfx.PlayUIFX(fx);
		}

		public void PlayCharacterSFX(Entity e, bool happy)
		{
			if(_uisfx == null)
				return;

			_uisfx.PlayCharacterFX(e, happy);
		}


	}
}
