/*
 * What an entity adds to the heatmaps: a fixed value per heatmap type on its footprint, and the
 * heatmap types it computes itself (special).
 */
using System.Collections.Generic;
using Game.Session.Board;

namespace Game.Session.Entities.Config
{
    public class HeatmapConfig : BaseConfig
    {
        public class Production
        {
            public HeatmapType type;
            public float value;
        }

        public List<Production> production = new List<Production>();
        public List<HeatmapType> special = new List<HeatmapType>();

        public Production FindProductionByType(HeatmapType type)
        {
            if (production == null) { return null; }
            for (int i = 0, cnt = production.Count; i < cnt; i++) { if (production[i].type == type) { return production[i]; } }
            return null;
        }
    }
}
