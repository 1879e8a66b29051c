/*
 * Serializable int range with from and to ends; no order between them is enforced here.
 */
using System;

namespace Game.Util
{
    [Serializable]
    public struct IntRange
    {
        public int from;
        public int to;
    }
}
