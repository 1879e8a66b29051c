// Stand-in for the Unity engine: ParticleSystem. No particles exist; play state, time and the module values are kept.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        MainModule _main = new MainModule { duration = 5f, loop = true, simulationSpeed = 1f, startColor = Color.white, playOnAwake = true };

        public float time { get; set; }
        public bool isPlaying { get { return playing; } }

        public MainModule main { get { return new MainModule(this); } }

        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored here, as it is in Stop and Pause, so only this system changes
        /// state; Unity also plays, stops or pauses the particle systems on child objects.
        /// </summary>
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; time = 0f; }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { playing = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return playing; }
        public bool IsAlive(bool withChildren) { return playing; }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            playing = false;
        }

        // a view on the system's main settings, as in Unity (a struct whose setters write through)
        public struct MainModule
        {
            readonly ParticleSystem owner;
            float _duration, _simulationSpeed;
            bool _loop, _playOnAwake;
            Color _startColor;

            internal MainModule(ParticleSystem owner) : this() { this.owner = owner; }

            MainModule Data { get { return owner != null ? owner._main : this; } }

            void Write(MainModule m) { if (owner != null) owner._main = m; else this = m; }

            public float duration { get { return Data._duration; } set { var m = Data; m._duration = value; Write(m); } }
            public bool loop { get { return Data._loop; } set { var m = Data; m._loop = value; Write(m); } }
            public bool playOnAwake { get { return Data._playOnAwake; } set { var m = Data; m._playOnAwake = value; Write(m); } }
            public float simulationSpeed { get { return Data._simulationSpeed; } set { var m = Data; m._simulationSpeed = value; Write(m); } }
            public MinMaxGradient startColor { get { return Data._startColor; } set { var m = Data; m._startColor = value.color; Write(m); } }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
