/*
 * Compares loading dock kinds by value without boxing, for dictionaries keyed by dock kind.
 */
using System.Collections.Generic;
using Game.Session.Entities.Config;

namespace Game.Session.Sim
{
    public class DockTypeEqualityComparer : IEqualityComparer<DockConfig.Type>
    {
        public bool Equals(DockConfig.Type x, DockConfig.Type y) { return x == y; }
        public int GetHashCode(DockConfig.Type obj) { return (int)obj; }
    }
}
