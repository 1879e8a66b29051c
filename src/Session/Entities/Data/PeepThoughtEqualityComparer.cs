/*
 * Compares peep thoughts by value without boxing, for dictionaries keyed by thought.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Data
{
    public class PeepThoughtEqualityComparer : IEqualityComparer<PeepThought>
    {
        public bool Equals(PeepThought x, PeepThought y) { return x == y; }
        public int GetHashCode(PeepThought obj) { return (int)obj; }
    }
}
