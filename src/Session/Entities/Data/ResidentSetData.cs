/*
 * A household living in a residence: its archetype, its members and how many of them still have
 * to be spawned as people.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Data
{
    public class ResidentSetData
    {
        public string archetype;
        public List<ResidentData> peeps = new List<ResidentData>();
        public int tospawn;

        public bool ShouldSpawnResidentPeep { get { return tospawn > 0; } }

        public bool HasChildren()
        {
            for (int i = 0, cnt = peeps.Count; i < cnt; i++) { if (!peeps[i].adult) { return true; } }
            return false;
        }

        // first member not spawned yet, or -1
        public int FindIndexOfNextResidentToSpawn()
        {
            for (int i = 0, cnt = peeps.Count; i < cnt; i++) { if (peeps[i].id == 0) { return i; } }
            return -1;
        }
    }
}
