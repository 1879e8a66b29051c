/*
 * The board's use of its lot: building stats recounted whenever floors change, the lot's height
 * and floor space caps (raised by consultant upgrades) and the plaza size. Listeners hear when
 * the stats or the lot bounds change.
 */
using System;
using Game.Services.Settings;
using Game.Session.Entities;
using MideTra.Util;

namespace Game.Session.Board
{
    public class SpaceTracker : SubManager<BoardManager>
    {
        public Listeners onBuildingStatsChanged { get; private set; }
        public Listeners onLotBoundsChanged { get; private set; }

        private BoardManager _board;
        private BuildingStats _stats = new BuildingStats();
        private BuildingStats _reported = new BuildingStats();
        private bool _dirty;

        private BoardSettings settings { get { return Game.ctx.scenario.board; } }
        private LotBoundaries lot { get { return settings.lot; } }

        public BuildingStats stats
        {
            get
            {
                if (_dirty)
                {
                    Recount();
                }
                return _stats;
            }
        }

        public int lotFloorSpaceCapCurrent { get { return lot.floorspacecap; } }
        public int lotFloorSpaceCapUpgraded { get { return Math.Max(lot.floorspacecap, settings.caps.floorspacemax); } }
        public int lotHeightCapCurrent { get { return lot.top; } }
        public int lotHeightCapUpgraded { get { return Math.Max(lot.top, settings.board.top); } }

        // a cap of zero means no cap
        public bool IsFloorSpaceUnderCap { get { return lot.floorspacecap <= 0 || stats.floorTiles < lot.floorspacecap; } }

        public int plazaCurrentTiles { get { return stats.plazaTiles; } }
        public int plazaUpgradeTiles { get { return settings.caps.plazaupgradetiles; } }

        public void Initialize(BoardManager board)
        {
            _board = board;
            // the scenario's board settings may be shared with the settings' definitions; the
            // session gets its own lot, since upgrades change it
            var shared = Game.ctx.scenario.board;
            Game.ctx.scenario.board = new BoardSettings() { board = shared.board, lot = shared.lot.Copy(), caps = shared.caps };
            onBuildingStatsChanged = new Listeners();
            onLotBoundsChanged = new Listeners();
            _board.grid.onFloorChanged.Add(OnFloorChanged);
            _dirty = true;
        }

        public void Release()
        {
            _board.grid.onFloorChanged.Remove(OnFloorChanged);
            onBuildingStatsChanged.Clear();
            onLotBoundsChanged.Clear();
            onBuildingStatsChanged = null;
            onLotBoundsChanged = null;
            _board = null;
        }

        public void MarkDirty()
        {
            _dirty = true;
        }

        // Tells the listeners once a frame at most, when the counts really changed
        public void Update()
        {
            var current = stats;
            if (current.SameAs(_reported))
                return;

            _reported.CopyFrom(current);
            onBuildingStatsChanged.Invoke();
            Game.serv.achievements.OnAfterFloorStatsChange();
        }

        public bool UpgradeHeightCap()
        {
            int newtop = lotHeightCapUpgraded;
            if (newtop <= lot.top)
                return false;

            lot.height = newtop - lot.bottom;
            onLotBoundsChanged.Invoke();
            return true;
        }

        public bool UpgradeFloorSpaceCap()
        {
            int newcap = lotFloorSpaceCapUpgraded;
            if (newcap <= lot.floorspacecap)
                return false;

            lot.floorspacecap = newcap;
            onLotBoundsChanged.Invoke();
            return true;
        }

        private void OnFloorChanged(GridCell cell)
        {
            _dirty = true;
        }

        private void Recount()
        {
            _dirty = false;
            var s = _stats;
            s.maxFloor = s.minFloor = s.leftCap = s.rightCap = 0;
            s.floorTiles = s.skybridgeTiles = s.plazaTiles = 0;
            bool first = true;
            _board.grid.ForEachGridCell((GridCell cell) =>
            {
                GridPos pos = cell.pos;
                if (cell.hasFloor)
                {
                    s.floorTiles++;
                    if (cell.floorType == FloorType.Skybridge)
                    {
                        s.skybridgeTiles++;
                    }
                    if (first)
                    {
                        s.leftCap = s.rightCap = pos.x;
                        first = false;
                    }
                    // only finished floors make the building's height (floor goals count them)
                    Entity wall = Game.ctx.entityman.Find(cell.wallId);
                    if (wall == null || !wall.components.placement.NeedsToBeBuilt())
                    {
                        s.maxFloor = Math.Max(s.maxFloor, pos.y);
                        s.minFloor = Math.Min(s.minFloor, pos.y);
                    }
                    s.leftCap = Math.Min(s.leftCap, pos.x);
                    s.rightCap = Math.Max(s.rightCap, pos.x);
                }
                else if (cell.hasUnit && pos.y == 0)
                {
                    // outdoor units on the street level make up the plaza
                    s.plazaTiles++;
                }
            });
        }
    }
}
