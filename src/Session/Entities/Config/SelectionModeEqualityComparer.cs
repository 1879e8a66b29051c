/*
 * Compares selection modes by value without boxing, for dictionaries keyed by selection mode.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Config
{
    public class SelectionModeEqualityComparer : IEqualityComparer<SelectionMode>
    {
        public bool Equals(SelectionMode x, SelectionMode y) { return x == y; }
        public int GetHashCode(SelectionMode obj) { return (int)obj; }
    }
}
