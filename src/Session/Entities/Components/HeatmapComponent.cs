/*
 * Exposes the entity's heatmap settings, which are null when the base config is not a
 * HeatmapConfig.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class HeatmapComponent : BaseComponent
    {
        public HeatmapComponent()
        {
        }

        public HeatmapConfig config { get { return _baseConfig as HeatmapConfig; } }
    }
}
