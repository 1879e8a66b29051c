/*
 * How a template sits on the board: its footprint size, placement requirements, whether it is
 * built by workers (and how long that takes), breakage and repair, removal rules, floor-type
 * overrides and navigation changes under it.
 */
using System;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class PlacementConfig : BaseConfig
    {
        public GridPos size = new GridPos(1, 1);
        public PlacementRequirements reqs;
        public FloorTypeOverrideDefs floortypes;
        public DecoType decotype;
        public bool neighborsokay;
        public bool allowswallpaperunder;
        public bool lobbycandidate;

        public bool insertinmap = true;     // occupies grid cells
        public bool snap = true;            // world position snaps to the grid
        public bool usepeepmap;             // tracked in the peep position map instead

        public bool buildsite;              // built by construction workers
        public float buildhours;
        public SmartValueConfig breakage = new SmartValueConfig();   // daily chance to break (none by default)
        public float repairhours = 1f;

        public RemoveType onremove;
        public BlockRemoveTest blockremove = BlockRemoveTest.Never;
        public string blockremoveloc;

        public NavigationOverride navigationoverride;

        public bool hasFloorTypeOverrides { get { return floortypes != null && floortypes.Count > 0; } }

        public void ForEachFootprintPosition(Grid grid, GridPos root, Grid.GridPosFn proc, bool validateInsideGrid = false)
        {
            for (int dy = 0; dy < size.y; dy++)
            {
                for (int dx = 0; dx < size.x; dx++)
                {
                    GridPos pos = root.Add(dx, dy);
                    if (validateInsideGrid && !grid.IsGridPosValid(pos)) { continue; }
                    proc(pos);
                }
            }
        }

        public bool EveryFootprintPosition(Grid grid, GridPos root, Func<GridPos, bool> test, bool validateInsideGrid = false)
        {
            bool all = true;
            ForEachFootprintPosition(grid, root, pos => { all = all && test(pos); }, validateInsideGrid);
            return all;
        }
    }
}
