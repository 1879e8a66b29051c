/*
 * Draws built on IRandom: numbers in a range, picks from lists (plain or weighted), shuffles.
 * Integer ranges given as (min, max) exclude max; a RandomRange includes both ends.
 */
namespace MideTra.Math
{
    using System;
    using System.Collections.Generic;

    public static class RandomExtensions
    {
        public static void Init(this IRandom rng, DateTime time)
        {
            rng.Init((uint) time.Ticks ^ (uint) (time.Ticks >> 32));
        }

        // an int in [min, max); min when the range is empty
        public static int Generate(this IRandom rng, int min, int max)
        {
            if (max <= min) { return min; }
            return min + (int) (rng.Generate() % (uint) (max - min));
        }

        // a float in [min, max)
        public static float Generate(this IRandom rng, float min, float max)
        {
            return min + (max - min) * rng.GenerateFloat();
        }

        public static int Generate(this IRandom rng, RandomRange range)
        {
            return Generate(rng, range.from, range.to + 1);
        }

        public static float Generate(this IRandom rng, RandomRangeF range)
        {
            return range.Lerp(rng.GenerateFloat());
        }

        // a uniform pick; default when the list is empty
        public static T PickElement<T>(this IRandom rng, IList<T> list)
        {
            if (list == null || list.Count == 0) { return default(T); }
            return list[Generate(rng, 0, list.Count)];
        }

        // a pick with chances proportional to weights[i]; with normalized the weights already sum
        // to 1 and are not added up first
        public static T PickElement<T>(this IRandom rng, IList<T> list, IList<float> weights, bool normalized)
        {
            if (list == null || list.Count == 0) { return default(T); }
            float total = 1f;
            if (!normalized)
            {
                total = 0f;
                for (int i = 0; i < list.Count; i++) { total += weights[i]; }
                if (total <= 0f) { return PickElement(rng, list); }
            }
            float roll = rng.GenerateFloat() * total;
            for (int i = 0; i < list.Count; i++)
            {
                roll -= weights[i];
                if (roll < 0f) { return list[i]; }
            }
            return list[list.Count - 1];
        }

        // Fisher-Yates, in place
        public static void Shuffle<T>(this IRandom rng, IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Generate(rng, 0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
