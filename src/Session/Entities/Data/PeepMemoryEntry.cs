/*
 * Serializable memory entry that pairs a named prop with a bool value and an exp float.
 */
using System;

namespace Game.Session.Entities.Data
{
    [Serializable]
    public struct PeepMemoryEntry
    {
        public float exp;
        public string prop;
        public bool value;
    }
}
