/*
 * State of one move-in advert (by advert entry id): whether it runs, since when, and the tenant
 * candidates who answered so far.
 */
using System.Collections.Generic;
using Game.Session.Entities.Data;

namespace Game.Session.Sim
{
    public class MoveInsEntryStatus
    {
        public bool advertising;
        public float started;
        public List<UnitInstanceData> candidates = new List<UnitInstanceData>();

        public bool IsNotAdvertising { get { return !advertising; } }
    }
}
