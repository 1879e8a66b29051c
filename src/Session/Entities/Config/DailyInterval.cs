/*
 * A span of hours of the day, from (inclusive) to (exclusive); to below from means the span
 * goes past midnight (e.g. 22 to 6).
 */
using System;

namespace Game.Session.Entities.Config
{
    [Serializable]
    public struct DailyInterval
    {
        public float from;
        public float to;

        public bool crossesMidnight { get { return to < from; } }

        public bool InsideInterval(float hour)
        {
            float h = hour % 24f;
            if (h < 0) { h += 24f; }
            return crossesMidnight ? (h >= from || h < to) : (h >= from && h < to);
        }
    }
}
