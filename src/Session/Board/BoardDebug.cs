/*
 * Board overlays for inspection: the navigation ranges and connectors (toggled with shownav) and
 * the heatmap overlay.
 */
using UnityEngine;

namespace Game.Session.Board
{
    /// <summary>
    /// Holds the board's overlay state: whether navigation lines are shown, and the heatmap
    /// overlay. BoardManager.DrawDebug passes the board in to draw them.
    /// </summary>
    public class BoardDebug
    {
        public bool shownav;
        public HeatmapOverlay heatmaps { get; private set; }

        public BoardDebug()
        {
            heatmaps = new HeatmapOverlay();
        }

        /// <summary>
        /// Turns both overlays off; BoardManager calls this when the board is cleared on shutdown.
        /// </summary>
        public void Reset()
        {
            shownav = false;
            heatmaps.ShowHeatmap(HeatmapType.DISABLED);
        }

        public void Draw(BoardManager board)
        {
            // The heatmap overlay is drawn whatever shownav is, because it has its own DISABLED
            // state.
            heatmaps.Draw(board);
            if (!shownav)
                return;

            Grid grid = board.grid;
            // Lines are raised by a tenth of a cell's height above the grid positions they
            // connect.
            Vector3 lift = new Vector3(0f, Grid.CELLSIZE.y * 0.1f, 0f);
            foreach (var floor in board.ranges.GetAllFloorsUnsafe())
            {
                foreach (var range in floor.GetRangesUnsafe(RangeType.Nav))
                {
                    // Each nav range is one green line along its row y, from its left column to
                    // its right column.
                    Vector3 start = grid.GridPosToWorldPos(new GridPos(range.left, range.y));
                    Vector3 end = grid.GridPosToWorldPos(new GridPos(range.right, range.y));
                    Debug.DrawLine(start + lift, end + lift, Color.green);
                    foreach (var node in range.nodes)
                    {
                        foreach (var conn in node.connectors)
                        {
                            // A connector is drawn only from its lower node, so one listed on both
                            // of its nodes is drawn once, in yellow.
                            if (conn.lower != node)
                                continue;
                            Vector3 lower = grid.GridPosToWorldPos(conn.lower.pos);
                            Vector3 upper = grid.GridPosToWorldPos(conn.upper.pos);
                            Debug.DrawLine(lower + lift, upper + lift, Color.yellow);
                        }
                    }
                }
            }
        }
    }
}
