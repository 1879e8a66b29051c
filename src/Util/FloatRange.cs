/*
 * Serializable float range with from and to ends; nothing here enforces that from is at most to.
 */
using System;

namespace Game.Util
{
    [Serializable]
    public struct FloatRange
    {
        public float from;
        public float to;
    }
}
