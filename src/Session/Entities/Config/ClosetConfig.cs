/*
 * Utility closet / meter settings: its kind, the utilities it provides and its daily utility cost.
 */
using System.Collections.Generic;
using Game.Session.Board;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class ClosetConfig : BaseConfig
    {
        public ClosetType closettype = ClosetType.Closet;
        public List<UtilityProvidedPair> provides = new List<UtilityProvidedPair>();
        public SmartValueConfig opx;

        public bool IsMeter() { return closettype == ClosetType.Meter; }

        // the utility a meter measures (its first provided utility)
        public UtilityProvidedPair GetMeterUtility()
        {
            return (provides != null && provides.Count > 0) ? provides[0] : null;
        }

        public bool Provides(RangeType type)
        {
            if (provides == null) { return false; }
            for (int i = 0, cnt = provides.Count; i < cnt; i++) { if (provides[i].type == type) { return true; } }
            return false;
        }
    }
}
