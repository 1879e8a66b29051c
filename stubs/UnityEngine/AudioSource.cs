// Stand-in for the Unity engine: AudioSource. Nothing plays: Play/Stop only set isPlaying, and the clip,
// volume and other values are kept.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; time = 0f; }
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { playing = false; time = 0f; }
        public void Pause() { playing = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
