/*
 * One heatmap over the board: a value per grid cell (traffic, noise, prettiness...), read by
 * satisfaction checks and value modifiers and spread each tick by Heatmaps.
 */
using System;
using Game.Services.Settings;
using Game.Session.Entities.Config;

namespace Game.Session.Board
{
    /// <summary>
    /// Values sit in a flat array, one per grid cell, indexed through the grid's
    /// GridPosToGridIndex.
    /// </summary>
    public class Heatmap
    {
        public HeatmapData data;
        private Heatmaps _owner;

        public HeatmapType type { get { return data.type; } }

        /// <summary>
        /// The grid is reached through the owning Heatmaps, so it is only valid between Initialize
        /// and Release.
        /// </summary>
        private Grid grid { get { return _owner.board.grid; } }

        /// <summary>
        /// cellcount sets the array length, and every value starts at defaultValue.
        /// </summary>
        public void Initialize(Heatmaps owner, HeatmapType type, int cellcount, float defaultValue)
        {
            _owner = owner;
            data = new HeatmapData();
            data.type = type;
            data.defaultValue = defaultValue;
            data.values = new float[cellcount];
            SetToDefault();
        }

        public void Release()
        {
            data.values = null;
            _owner = null;
        }

        /// <summary>
        /// A linear search of the settings heatmaps for this type; it returns null when none
        /// matches.
        /// </summary>
        public HeatmapSettingsEntry FindSettings()
        {
            var entries = Game.serv.globals.settings.heatmaps;
            for (int i = 0, n = entries.Count; i < n; i++)
            {
                if (entries[i].type == type)
                    return entries[i];
            }
            return null;
        }

        public float GetValue(GridPos pos)
        {
            // Positions outside the grid read as defaultValue, so callers may ask past the board's
            // edge.
            return grid.IsGridPosValid(pos) ? data.values[grid.GridPosToGridIndex(pos)] : data.defaultValue;
        }

        public void SetValue(GridPos pos, float value)
        {
            // Writes outside the grid are ignored.
            if (grid.IsGridPosValid(pos))
            {
                data.values[grid.GridPosToGridIndex(pos)] = value;
            }
        }

        // Highest value over the template's footprint rooted at pos, widened by padding cells sideways
        public float GetMaxValueUnderEntity(GridPos pos, EntityTemplate template, int padding = 0)
        {
            // A null template, or one without placement, counts as a 1x1 footprint.
            GridPos size = (template != null && template.placement != null) ? template.placement.size : new GridPos(1, 1);
            float best = float.NegativeInfinity;
            for (int y = pos.y, ymax = pos.y + size.y; y < ymax; y++)
            {
                // Example: at pos (5,0) with a size of (2,1) and padding 1, the cells read are x 4
                // to 7 on row 0.
                for (int x = pos.x - padding, xmax = pos.x + size.x + padding; x < xmax; x++)
                {
                    best = Math.Max(best, GetValue(new GridPos(x, y)));
                }
            }
            // If the footprint has no cells, nothing is read and defaultValue is returned.
            return float.IsNegativeInfinity(best) ? data.defaultValue : best;
        }

        public void SetToDefault()
        {
            for (int i = 0, n = data.values.Length; i < n; i++)
            {
                data.values[i] = data.defaultValue;
            }
        }

        public void SetFrom(Heatmap other)
        {
            // Only the shorter of the two lengths is copied, and any extra cells here keep their
            // values.
            Array.Copy(other.data.values, data.values, Math.Min(other.data.values.Length, data.values.Length));
        }

        public void AddFrom(Heatmap other, float multiplier)
        {
            for (int i = 0, n = Math.Min(other.data.values.Length, data.values.Length); i < n; i++)
            {
                // Example: a value of 2 plus another map's 4 times a multiplier of 0.5 gives 4.
                data.values[i] += other.data.values[i] * multiplier;
            }
        }
    }
}
