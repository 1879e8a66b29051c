/*
 * Which heatmap the board overlay currently shows (DISABLED when none), chosen from the layers
 * drawer, and the colour of each grid cell that it draws: the heatmap's value from low to high in
 * the player's preferred overlay colours.
 */
using Game.Services.Filesystem;
using UnityEngine;

namespace Game.Session.Board
{
    public class HeatmapOverlay
    {
        public HeatmapType currentHeatmap { get; private set; } = HeatmapType.DISABLED;
        public Color[] colors { get; private set; }

        public void ShowHeatmap(HeatmapType type)
        {
            currentHeatmap = type;
            colors = null;
        }

        public void Draw(BoardManager board)
        {
            if (currentHeatmap == HeatmapType.DISABLED)
                return;

            float[] values = board.heatmaps.GetHeatmap(currentHeatmap).data.values;
            bool colorblind = Game.serv.saveload.player.prefs.game.overlaycolors == GamePreferences.OverlayColors.ColorBlind;
            Color low = colorblind ? Color.blue : Color.red;
            Color high = colorblind ? Color.yellow : Color.green;
            if (colors == null || colors.Length != values.Length)
                colors = new Color[values.Length];
            for (int i = 0; i < values.Length; i++)
                colors[i] = Color.Lerp(low, high, values[i]);
        }
    }
}
