/*
 * Tracks the tower's prestige as the sum of its sources: resident population, the units' own
 * prestige, grants, hotel goals and move-out penalties (which decay daily). Recomputed hourly;
 * the highest value reached is kept as the watermark.
 */
using System.Collections;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities;
using MideTra.Util;

namespace Game.Session.Sim
{
    /// <summary>
    /// The five sources are stored apart so each can change on its own, and total adds them up on
    /// every read. ApplyPrestigePenalty only ever lowers frompenalties, and the daily decay caps it
    /// at zero.
    /// </summary>
    public class PrestigeManagerData
    {
        public float frompopulation;
        public float fromunits;
        public float fromgrants;
        public float frompenalties;
        public float fromhotels;
        /// <summary>
        /// Refresh only ever raises this value and nothing in this class lowers it. It is saved
        /// with the rest of the data, so a save restores the peak.
        /// </summary>
        public float watermark;

        public float total { get { return frompopulation + fromunits + fromgrants + frompenalties + fromhotels; } }
    }

    public class PrestigeManager : SubManager<SimManager>, ISaveLoadProvider
    {
        /// <summary>
        /// This caps the doubling search in GetCurrentPrestigeBucket. If no higher step is found
        /// below it, the current count is reported as the next step.
        /// </summary>
        private static readonly int BUCKET_SEARCH_LIMIT = 1000000;

        public PrestigeManagerData data { get; private set; }
        public Listeners OnPrestigeUpdated { get; private set; }

        private PrestigeSettings settings { get { return Game.serv.globals.settings.prestige; } }

        public void Initialize(SimManager manager)
        {
            // Initialize must run before any other call, because every method reads data and
            // Refresh invokes OnPrestigeUpdated.
            data = new PrestigeManagerData();
            OnPrestigeUpdated = new Listeners();
        }

        public void Release()
        {
            OnPrestigeUpdated.Clear();
            OnPrestigeUpdated = null;
            data = null;
        }

        public float GetPrestigeCurrent()
        {
            return data.total;
        }

        public float GetPrestigeWatermark()
        {
            return data.watermark;
        }

        public void ApplyPrestigeGrant(float delta)
        {
            // Grants accumulate, and a negative delta lowers them. Refresh then raises the
            // watermark if the total is a new high and notifies listeners.
            data.fromgrants += delta;
            Refresh();
        }

        public void ApplyPrestigePenalty(float penalty)
        {
            // penalties are negative contributions, whatever sign the config used
            data.frompenalties -= System.Math.Abs(penalty);
            Refresh();
        }

        public void ApplyPrestigeHotelChange(float delta)
        {
            data.fromhotels += delta;
            Refresh();
        }

        // Prestige from population at the current resident count, and the resident count at which
        // the population contribution next goes up.
        public global::Game.Util.Tuple<float, int> GetCurrentPrestigeBucket()
        {
            int pop = Game.ctx.board.peeppos.GetCountLocals();
            var mapper = settings.populationcontrib;
            if (mapper == null)
                return global::Game.Util.Tuple<float, int>.Make(0f, pop);

            // For example, pop 5 with steps of value 10 below 12 and 20 from 12: doubling goes 5,
            // 10, 20 and stops since Evaluate(20) > 10. Bisection on (10, 20) tries 15 (hi=15),
            // then 12 (hi=12), then 11 (lo=11), and returns 12.
            float current = mapper.Evaluate(pop);
            // step functions are monotonic: double up to a higher step, then bisect to its start
            int lo = pop, hi = System.Math.Max(pop, 1);
            while (hi < BUCKET_SEARCH_LIMIT && mapper.Evaluate(hi) <= current)
            {
                lo = hi;
                hi *= 2;
            }
            if (hi >= BUCKET_SEARCH_LIMIT)
                return global::Game.Util.Tuple<float, int>.Make(current, pop);
            while (hi - lo > 1)
            {
                int mid = lo + (hi - lo) / 2;
                if (mapper.Evaluate(mid) > current) hi = mid; else lo = mid;
            }
            // If the mapper only rises, hi is the smallest resident count whose value beats
            // current.
            return global::Game.Util.Tuple<float, int>.Make(current, hi);
        }

        internal void DoHourlyUpdate()
        {
            Recompute();
        }

        internal void DoDailyUpdate()
        {
            // move-out penalties fade away over the days
            float decay = settings.penaltydecay;
            // For example, frompenalties -5 with decay 2 goes to -3, then -1, and then Min(0, 1)
            // gives 0, so decay never turns a penalty into a bonus.
            if (data.frompenalties < 0 && decay > 0)
            {
                data.frompenalties = System.Math.Min(0f, data.frompenalties + decay);
            }
            // Refresh runs even when nothing decayed, so listeners hear from prestige every day.
            Refresh();
        }

        private void Recompute()
        {
            var mapper = settings.populationcontrib;
            // The population share is only rebuilt here, so GetPrestigeCurrent can lag resident
            // changes until the next hourly update.
            data.frompopulation = mapper != null ? mapper.Evaluate(Game.ctx.board.peeppos.GetCountLocals()) : 0f;

            float units = 0f;
            // fromunits is replaced by a fresh sum over every entity that has a prestige
            // component, not added to.
            foreach (Entity e in Game.ctx.entityman.GetAllEntities())
            {
                if (e.components.prestige != null)
                    units += e.components.prestige.FindCurrentPrestige();
            }
            data.fromunits = units;
            Refresh();
        }

        private void Refresh()
        {
            if (data.total > data.watermark)
                data.watermark = data.total;
            // Every path that changes data ends here, so listeners are notified after each grant,
            // penalty, hotel change, hourly recompute and daily decay.
            OnPrestigeUpdated.Invoke();
        }

        public Hashtable Save()
        {
            return new Hashtable { { "data", Game.serv.serializer.Serialize(data, false) } };
        }

        public void Load(Hashtable table)
        {
            // The callback replaces the whole data object, so all five contributions and the
            // watermark come from the save.
            SaveLoadUtils.DeserializeSingleKey<PrestigeManagerData>(table, "data", d => { data = d; });
        }
    }
}
