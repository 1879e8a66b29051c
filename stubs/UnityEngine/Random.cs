// Stand-in for the Unity engine: Random, one seeded generator (seed 0 at start and after EngineLoop.Reset,
// so runs are repeatable).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);
        static int _seed;

        public static void InitState(int seed) { _seed = seed; rng = new System.Random(seed); }

        public static int seed { get { return _seed; } set { InitState(value); } }

        // an int in [min, max), min when max <= min
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        // a float in [min, max]
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }
}
