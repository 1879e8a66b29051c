/*
 * Which heatmap the board overlay currently shows (DISABLED when none), chosen from the layers
 * drawer.
 */
namespace Game.Session.Board
{
    public class HeatmapOverlay
    {
        public HeatmapType currentHeatmap { get; private set; } = HeatmapType.DISABLED;

        public void ShowHeatmap(HeatmapType type)
        {
            currentHeatmap = type;
        }
    }
}
