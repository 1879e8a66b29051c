/*
 * Equality comparer for RangeType dictionary keys (avoids boxing the enum).
 */
using System.Collections.Generic;

namespace Game.Session.Board
{
    public class RangeTypeComparer : IEqualityComparer<RangeType>
    {
        public bool Equals(RangeType a, RangeType b) { return a == b; }
        public int GetHashCode(RangeType t) { return (int)t; }
    }
}
