/*
 * Brings visitors into the tower: visitor requests are queued and, each sim minute, a few are
 * spawned at a spawner (bus stop, entrance) headed for their target. Keeps, per target, how many
 * visitors came and how many requests failed (today and yesterday), and the lifetime total.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities;

namespace Game.Session.Sim
{
    /// <summary>
    /// today and yesterday are keyed by target entity id. todayspawned is cleared daily, while
    /// totalspawned is never reset here.
    /// </summary>
    public class SpawnerManagerData
    {
        public Dictionary<int, SpawningHistoryStats> today = new Dictionary<int, SpawningHistoryStats>();
        public Dictionary<int, SpawningHistoryStats> yesterday = new Dictionary<int, SpawningHistoryStats>();
        public int totalspawned;
        public int todayspawned;
    }

    public class SpawnerManager : SubManager<SimManager>, ISaveLoadProvider
    {
        /// <summary>
        /// Requests past this many waiting are refused and counted as failed for their target.
        /// </summary>
        public static readonly int MAX_QUEUED = 200;
        /// <summary>
        /// At two per minute, a full queue of 200 takes 100 sim minutes to empty.
        /// </summary>
        public static readonly int SPAWNS_PER_MINUTE = 2;
        // used when the lot has no spawner at all: street level at the left edge of the lot
        public static readonly int DEFAULT_SPAWN_OFFSET = 1;

        public SpawnerManagerData data { get; private set; }

        private Queue<VisitorSpawnRequest> _queue;
        private SimManager _manager;

        public void Initialize(SimManager manager)
        {
            _manager = manager;
            data = new SpawnerManagerData();
            _queue = new Queue<VisitorSpawnRequest>();
        }

        public void Release()
        {
            _queue.Clear();
            _queue = null;
            data = null;
            _manager = null;
        }

        public GridPos GetDefaultSpawnPoint()
        {
            // A spawner that yields no spawn point also falls back to the default position.
            var spawner = FindSpawnerOrNull();
            if (spawner != null)
            {
                var pos = spawner.components.spawner.GetSpawnPoint();
                if (pos.HasValue)
                    return (GridPos)pos.Value;
            }
            return new GridPos(Game.ctx.board.grid.mapleft + DEFAULT_SPAWN_OFFSET, 0);
        }

        // false when the visitor can't come (no spawner, or too many waiting)
        public bool RequestVisitor(VisitorSpawnRequest req)
        {
            // A refused request still shows in the target's history as a failure, because Record
            // is called before returning false.
            if (_queue.Count >= MAX_QUEUED || FindSpawnerOrNull() == null)
            {
                Record(req.targetid, false);
                return false;
            }
            // The target is not checked here. Spawn checks it again when the request is dequeued.
            _queue.Enqueue(req);
            return true;
        }

        public int CountSpawnedVisitors(bool alltime)
        {
            return alltime ? data.totalspawned : data.todayspawned;
        }

        // per target entity still in the tower: today's and yesterday's counts together
        public List<KeyValuePair<Entity, SpawningHistoryStats>> CollateSpawnHistory()
        {
            var results = new List<KeyValuePair<Entity, SpawningHistoryStats>>();
            foreach (var pair in CollateStats())
            {
                // Entities no longer found are dropped here, unlike in CollateSpawnByTarget, which
                // keeps their ids.
                var e = Game.ctx.entityman.Find(pair.Key);
                if (e != null)
                    results.Add(new KeyValuePair<Entity, SpawningHistoryStats>(e, pair.Value));
            }
            return results;
        }

        // visitors that came, by target entity id
        public Dictionary<int, int> CollateSpawnByTarget()
        {
            var results = new Dictionary<int, int>();
            foreach (var pair in CollateStats())
                results[pair.Key] = pair.Value.spawned;
            return results;
        }

        private Dictionary<int, SpawningHistoryStats> CollateStats()
        {
            // The copy keeps the stored yesterday dictionary unchanged. For example, yesterday {7:
            // 3 spawned, 1 failed} plus today {7: 2, 0; 9: 1, 0} gives {7: 5, 1; 9: 1, 0}. A
            // missing key leaves sum at all zeros.
            var results = new Dictionary<int, SpawningHistoryStats>(data.yesterday);
            foreach (var pair in data.today)
            {
                SpawningHistoryStats sum;
                results.TryGetValue(pair.Key, out sum);
                results[pair.Key] = SpawningHistoryStats.Add(sum, pair.Value);
            }
            return results;
        }

        internal void DoMinuteUpdate()
        {
            // At most SPAWNS_PER_MINUTE requests leave the queue each minute, and the rest wait in
            // order.
            for (int i = 0; i < SPAWNS_PER_MINUTE && _queue.Count > 0; i++)
            {
                var req = _queue.Dequeue();
                Spawn(req);
            }
        }

        // visitors come from the street to the open units that the spawner's visitors ask for
        internal void DoHourlyUpdate()
        {
            var spawner = FindSpawnerOrNull();
            if (spawner == null || spawner.config.spawner.visitors == null)
                return;
            foreach (var v in spawner.config.spawner.visitors)
            {
                var units = Game.ctx.entityman.GetCachedUnitsByTagUnsafe(v.tag);
                if (units == null)
                    continue;
                foreach (var unit in units)
                {
                    // A unit counts as open only if it is enabled, built, has every utility it
                    // needs, and, when it is a workplace, is within business hours.
                    bool open = unit.enabled && !unit.components.placement.NeedsToBeBuilt() && unit.components.unit.AreAllUtilityNeedsSatisfied() &&
                        (unit.components.workplace == null || unit.components.workplace.IsDuringBusinessHoursNow());
                    // perhour is a chance per open unit per hour, drawn from the spawner's own
                    // rng. A value of 0.25 gives about one request every four hours per unit, and
                    // each request can still be refused by RequestVisitor.
                    if (open && spawner.data.ident.rng.GenerateFloat() < v.perhour)
                        RequestVisitor(new VisitorSpawnRequest(unit.id, v.template));
                }
            }
        }

        internal void DoDailyUpdate()
        {
            // Today's dictionary becomes yesterday by reference and a new one starts today. The
            // day before yesterday is dropped, and totalspawned is left as is.
            data.yesterday = data.today;
            data.today = new Dictionary<int, SpawningHistoryStats>();
            data.todayspawned = 0;
        }

        private void Spawn(VisitorSpawnRequest req)
        {
            // The target and spawner are looked up again because either may have been destroyed
            // while the request waited in the queue.
            var target = Game.ctx.entityman.Find(req.targetid);
            var spawner = FindSpawnerOrNull();
            if (target == null || spawner == null)
            {
                Record(req.targetid, false);
                return;
            }
            var peep = _manager.peeps.SpawnVisitor(req.template, spawner.id, req.targetid);
            if (peep == null)
            {
                Record(req.targetid, false);
                return;
            }
            // eventid 0 means the visitor is not tied to an event.
            if (req.eventid != 0 && peep.data.peep != null)
                peep.data.peep.eventstate.eventid = req.eventid;
            Record(req.targetid, true);
        }

        private void Record(int targetid, bool spawned)
        {
            SpawningHistoryStats stats;
            // SpawningHistoryStats is a struct, so TryGetValue gives a copy, all zeros for a new
            // target. The changed copy must be written back on the last line of this method or the
            // counts are lost.
            data.today.TryGetValue(targetid, out stats);
            if (spawned)
            {
                stats.spawned++;
                data.todayspawned++;
                data.totalspawned++;
            }
            else
            {
                stats.failed++;
            }
            data.today[targetid] = stats;
        }

        // the first working spawner by id, for a stable choice
        private Entity FindSpawnerOrNull()
        {
            // This scans every entity on each call and picks the lowest id that is enabled and
            // initialized. RequestVisitor, Spawn, DoHourlyUpdate and GetDefaultSpawnPoint all go
            // through it.
            Entity best = null;
            foreach (var e in Game.ctx.entityman.GetAllEntities())
            {
                if (e.components.spawner != null && e.enabled && e.initialized && (best == null || e.id < best.id))
                    best = e;
            }
            return best;
        }

        public Hashtable Save()
        {
            return new Hashtable { { "data", Game.serv.serializer.Serialize(data, false) } };
        }

        public void Load(Hashtable table)
        {
            SaveLoadUtils.DeserializeSingleKey<SpawnerManagerData>(table, "data", d => { data = d; });
        }
    }
}
