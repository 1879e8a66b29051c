/*
 * Saved identity state: the entity's own random generator (seeded once from its id and the
 * scenario seed) and its mod id.
 */
using MideTra.Math;

namespace Game.Session.Entities.Data
{
    public class IdentityData
    {
        public Xorshift rng;
        public string modid;
    }
}
