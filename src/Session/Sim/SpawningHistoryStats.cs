/*
 * Counts of visitors sent to a place: how many arrived (spawned) and how many could not be sent
 * (failed). Adds up field by field.
 */
namespace Game.Session.Sim
{
    public struct SpawningHistoryStats
    {
        public int spawned;
        public int failed;

        public static SpawningHistoryStats Add(SpawningHistoryStats a, SpawningHistoryStats b)
        {
            return new SpawningHistoryStats { spawned = a.spawned + b.spawned, failed = a.failed + b.failed };
        }
    }
}
