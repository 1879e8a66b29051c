/*
 * The scene's music player ("MusicPlayer" object): plays the numbered music tracks (its child
 * audio sources, track 1 first) in a loop, each at the volume the audio service sets, and keeps
 * the music and sound-effect volumes of the options. The sound-effect volume is applied to the
 * UI effects mixer's channels.
 */
using System.Collections.Generic;
using Assets.Code.Music;
using UnityEngine;

namespace Game.Services
{
	public class MusicPlayer : MonoBehaviour
	{
		private readonly List<AudioSource> _tracks = new List<AudioSource>();
		private float _music = 1f;
		private float _sfx = 1f;

		void Awake()
		{
			_tracks.Clear();
			_tracks.AddRange(GetComponentsInChildren<AudioSource>());
		}

		/// <summary>
		/// Track numbers start at 1; numbers without a track are ignored.
		/// </summary>
		private AudioSource GetTrack(int track)
		{
			int index = track - 1;
			return (index >= 0 && index < _tracks.Count) ? _tracks[index] : null;
		}

		public void StartAllTracks()
		{
			foreach (var source in _tracks)
			{
				source.loop = true;
				source.Play();
			}
		}

		/// <summary>
		/// The track's final volume, with the music volume already applied by the caller.
		/// </summary>
		public void SetVolume(int track, float volume)
		{
			var source = GetTrack(track);
			if (source != null)
			{
				source.volume = volume;
			}
		}

		public float GetMusicVolume()
		{
			return _music;
		}

		public void SetMusicVolume(float volume)
		{
			// rescale what plays now; the audio service recomputes the tracks on its next update
			foreach (var source in _tracks)
			{
				source.volume = _music > 0f ? source.volume * volume / _music : volume;
			}
			_music = volume;
		}

		public float GetSFXVolume()
		{
			return _sfx;
		}

		public void SetSFXVolume(float volume)
		{
			_sfx = volume;
			var go = GameObject.Find("UI FX All");
			var mixer = (go != null) ? go.GetComponent<UIEffectsMixer>() : null;
			if (mixer != null)
			{
				foreach (var source in new[] { mixer.ClickFX, mixer.EventFX, mixer.BuildFX, mixer.UIFX, mixer.CharacterFX })
				{
					if (source != null)
					{
						source.volume = volume;
					}
				}
			}
		}
	}
}
