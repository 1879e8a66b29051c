/*
 * Saved state of a unit: its tenant, move-in day and rent, rent multiplier, satisfaction (with
 * the share of each satisfaction reason), grime, claimed utilities, timed-out service requests
 * and failed trash deliveries.
 */
using System.Collections.Generic;
using MideTra.Math;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Systems.Values;

namespace Game.Session.Entities.Data
{
    public class UnitData
    {
        public UnitInstanceData instance;
        public int moveinday;
        public float rentbase;
        /// <summary>
        /// This multiplier starts at 1, so a new unit has no adjustment.
        /// </summary>
        public float rentmod = 1f;
        public PController satvalue = new PController(0, 1, 1, 1);
        /// <summary>
        /// Holds one slot per SatisfactionReason value, indexed by the enum cast to int. The list
        /// stays empty until the first AddSatReason or ClearSatReasons call.
        /// </summary>
        public List<float> satreasons = new List<float>();
        public float grime;
        public List<UtilityValuePair> claimed = new List<UtilityValuePair>();
        public List<ServiceRequestData> requests = new List<ServiceRequestData>();
        public List<SupportTaskType> timedout = new List<SupportTaskType>();
        public List<TrashType> trashfailed = new List<TrashType>();

        /// <summary>
        /// The comparison is inclusive. Grime of exactly 0.5 already counts as enough.
        /// </summary>
        public bool isGrimeEnoughToRenovate { get { return grime >= UnitConfig.GRIME_REPAIR_THRESHOLD; } }

        public float GetUnitAgeInDays()
        {
            // The result is the number of whole days since move-in. For example, move-in on day 9
            // read on day 12 gives 3.
            return Game.ctx.clock.currentDayNumber - moveinday;
        }

        public void ClearSatReasons()
        {
            satreasons.Clear();
            // Sizing the list from the enum count relies on the enum values running 0..count-1,
            // because AddSatReason indexes by the value.
            int count = System.Enum.GetValues(typeof(SatisfactionReason)).Length;
            for (int i = 0; i < count; i++) { satreasons.Add(0f); }
        }

        public void AddSatReason(SatisfactionReason reason, float delta)
        {
            // The slots are made on first use. A unit whose list is still empty can therefore add
            // a reason without a setup call.
            if (satreasons.Count == 0) { ClearSatReasons(); }
            // Deltas add up across calls until the next ClearSatReasons.
            satreasons[(int)reason] += delta;
        }
    }
}
