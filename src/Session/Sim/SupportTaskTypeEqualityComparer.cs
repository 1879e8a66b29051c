/*
 * Compares support task kinds by value without boxing, for sets and dictionaries keyed by task kind.
 */
using System.Collections.Generic;

namespace Game.Session.Sim
{
    public class SupportTaskTypeEqualityComparer : IEqualityComparer<SupportTaskType>
    {
        public bool Equals(SupportTaskType x, SupportTaskType y) { return x == y; }
        public int GetHashCode(SupportTaskType obj) { return (int)obj; }
    }
}
