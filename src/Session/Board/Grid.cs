/*
 * Stores a flat array of cells covering a rectangular board whose left and bottom edges may be
 * negative. It converts between grid positions, array indices and world coordinates. It keeps
 * endcaps and per-cell wall entities in step as floors and units are added or removed. Every floor
 * or unit change goes through UpdateEndcap and UpdateWall, which create or destroy the
 * "floor-base" wall entity and notify onFloorChanged. Initialize must run before any other member,
 * since it sizes the cell array and creates the listener list that UpdateWall invokes. Load fills
 * cells from saved tables, then OnAfterLoad drops unit and wall ids whose entities no longer
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideTra.Util;
using Game.Services;
using Game.Systems.Requirements;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Systems;
using Game.Services.Settings;
using Game.UI.Session;
using FloorOverride = Game.Services.Settings.FloorTypeOverride;
using PlacementReqs = Game.Systems.Requirements.PlacementRequirements;
using WallpaperConfig = Game.Session.Entities.Config.WallpaperConfig;
using GridAddResult = Game.Session.Board.GridCell.GridAddResult;

namespace Game.Session.Board
{
    public class Grid : SubManager<BoardManager>, ISaveLoadProvider, ISaveLoadObserver
    {
        public delegate void GridFloorFn(int floorindex);
        public delegate void GridPosFn(GridPos gridpos);

        /// <summary>
        /// Invoked with the cell after every UpdateWall call, even when the wall was neither
        /// created nor destroyed.
        /// </summary>
        public Listeners<GridCell> onFloorChanged { get; private set; }
        /// <summary>
        /// World units per cell: 50 wide and 150 tall, so grid (2,1) maps to world (100,150).
        /// </summary>
        public static readonly Vector2 CELLSIZE = new Vector2(50.0f, 150.0f);
        /// <summary>
        /// The left and bottom bounds are inclusive and the right and top bounds exclusive; with
        /// left -5 and width 10, columns run from -5 up to but not including 5.
        /// </summary>
        public int mapleft    { get { return -_origin.x; } }
        public int mapbottom  { get { return -_origin.y; } }
        public int mapright   { get { return _mapsize.x - _origin.x; } }
        public int maptop     { get { return _mapsize.y - _origin.y; } }
        public int mapwidth   { get { return _mapsize.x; } }
        public int mapheight  { get { return _mapsize.y; } }
        public int mapcellcount { get { return _mapsize.x * _mapsize.y; } }

        /// <summary>
        /// Board width and height in cells.
        /// </summary>
        private GridPos _mapsize = new GridPos();
        /// <summary>
        /// Offset added to a grid position to get zero-based array coordinates; it is the negated
        /// left and bottom bounds.
        /// </summary>
        private GridPos _origin = new GridPos();
        /// <summary>
        /// Row-major from the bottom row: index = (y + origin.y) * width + (x + origin.x).
        /// </summary>
        private GridCell[] _cells;
        private BoardManager _board;

        public void Initialize(BoardManager board)
        {
            _board = board;

            // The board size comes from the scenario's boundaries, so it is fixed for the life of
            // this grid.
            BoardBoundaries boundaries = Game.ctx.scenario.board.board;
            _mapsize = new GridPos(boundaries.width, boundaries.height);
            // Example: left -5 and bottom -2 give origin (5,2), so grid (0,0) sits at array column
            // 5, row 2.
            _origin = new GridPos(-boundaries.left, -boundaries.bottom);
            _cells = new GridCell[mapcellcount];
            for (int i = 0; i < mapcellcount; ++i)
            {
                _cells[i] = new GridCell();
            }
            // Cells are created first and then told their own grid position, so each cell knows
            // where it lives.
            ForEachGridPos((GridPos pos) =>
            {
                _cells[GridPosToGridIndex(pos)].Initialize(pos);
            });

            // Created last; UpdateWall must not run before this point, because it invokes these
            // listeners.
            onFloorChanged = new Listeners<GridCell>();
        }

        /// <summary>
        /// After this call the grid is unusable until Initialize runs again.
        /// </summary>
        public void Release()
        {
            onFloorChanged.Clear();
            onFloorChanged = null;

            foreach (var cell in _cells)
            {
                cell.Release();
            }
            _cells = null;
            _board = null;
        }

        public GridCell FindGridCell(Entity e)
        {
            return FindGridCell(e.data.placement.gridpos);
        }

        /// <summary>
        /// Performs no bounds check, so the position must satisfy IsGridPosValid; use
        /// FindGridCellOrNull when it might not.
        /// </summary>
        public GridCell FindGridCell(GridPos pos)
        {
            return _cells[GridPosToGridIndex(pos)];
        }

        /// <summary>
        /// Takes a raw array index, as produced by GridPosToGridIndex.
        /// </summary>
        public GridCell FindGridCell(int index)
        {
            return _cells[index];
        }

        public GridCell FindGridCell(GridPosF pos)
        {
            return _cells[GridPosToGridIndex((GridPos)pos)];
        }

        public GridCell FindGridCellOrNull(Entity e)
        {
            return FindGridCellOrNull(e.data.placement.gridpos);
        }

        /// <summary>
        /// Returns null for positions outside the board instead of indexing the array.
        /// </summary>
        public GridCell FindGridCellOrNull(GridPos pos)
        {
            return IsGridPosValid(pos) ? FindGridCell(pos) : null;
        }

        /// <summary>
        /// Null when the position is off the board or the cell holds no unit.
        /// </summary>
        public Entity FindEntityOrNull(GridPos pos)
        {
            GridCell cell = FindGridCellOrNull(pos);
            return (cell != null && cell.hasUnit) ? Game.ctx.entityman.Find(cell.unitId) : null;
        }

        /// <summary>
        /// Example with origin (5,2) and width 10: grid (1,-1) gives x 6 and y 1, so the index is
        /// 1*10+6 = 16.
        /// </summary>
        public int GridPosToGridIndex(int gridx, int gridy)
        {
            int x = gridx + _origin.x;
            int y = gridy + _origin.y;
            return y * _mapsize.x + x;
        }

        public int GridPosToGridIndex(GridPos gridpos)
        {
            int x = gridpos.x + _origin.x;
            int y = gridpos.y + _origin.y;
            return y * _mapsize.x + x;
        }

        /// <summary>
        /// True only when both coordinates fall inside the board after shifting by the origin.
        /// </summary>
        public bool IsGridPosValid(GridPos gridpos)
        {
            int x = gridpos.x + _origin.x;
            int y = gridpos.y + _origin.y;
            return (x >= 0 && y >= 0 && x < _mapsize.x && y < _mapsize.y);
        }

        /// <summary>
        /// Checks only the row, so it tells whether a floor index lies between the bottom and top
        /// bounds.
        /// </summary>
        public bool IsFloorValid(int floor)
        {
            int y = floor + _origin.y;
            return (y >= 0 && y < _mapsize.y);
        }

        public WorldPos GridPosToWorldPos(GridPos gridpos)
        {
            return new WorldPos(gridpos.x * CELLSIZE.x, gridpos.y * CELLSIZE.y);
        }

        public WorldPos GridPosFToWorldPos(GridPosF gridpos)
        {
            return new WorldPos(gridpos.x * CELLSIZE.x, gridpos.y * CELLSIZE.y);
        }

        /// <summary>
        /// Uses floor rather than truncation, so negative coordinates land in the correct cell;
        /// world (-10,160) becomes grid (-1,1).
        /// </summary>
        public GridPos WorldPosToGridPos(WorldPos worldpos)
        {
            return new GridPos(Mathf.FloorToInt(worldpos.x/CELLSIZE.x), 
                               Mathf.FloorToInt(worldpos.y/CELLSIZE.y));
        }

        /// <summary>
        /// Floors each axis like WorldPosToGridPos but keeps float type, giving whole-number cell
        /// coordinates.
        /// </summary>
        public GridPosF WorldPosToGridPosFSnapping(WorldPos worldpos)
        {
            return new GridPosF(Mathf.Floor(worldpos.x/CELLSIZE.x), Mathf.Floor(worldpos.y/CELLSIZE.y));
        }
        
        /// <summary>
        /// Keeps the fractional part, giving the position within a cell.
        /// </summary>
        public GridPosF WorldPosToGridPosFNotSnapping(WorldPos worldpos)
        {
            return new GridPosF(worldpos.x/CELLSIZE.x, worldpos.y/CELLSIZE.y);
        }

        /// <summary>
        /// Visits every row index from the bottom bound up to, but not including, the top bound.
        /// </summary>
        public void ForEachFloor(GridFloorFn proc)
        {
            for (int y = mapbottom; y < maptop; ++y)
            {
                proc(y);
            }
        }

        /// <summary>
        /// Visits one row from left to right; the floor index must be a valid row.
        /// </summary>
        public void ForEachGridCell(int floorindex, System.Action<GridCell> proc)
        {
            for (int x = mapleft; x < mapright; ++x)
            {
                var cell = FindGridCell(new GridPos(x, floorindex));
                proc(cell);
            }
        }

        /// <summary>
        /// Visits cells in array order, from the bottom row upward and left to right within each
        /// row.
        /// </summary>
        public void ForEachGridCell(System.Action<GridCell> proc)
        {
            foreach (var cell in _cells)
            {
                proc(cell);
            }
        }

        /// <summary>
        /// Visits only cells that currently have a floor.
        /// </summary>
        public void ForEachGridCellWithFloor(System.Action<GridCell> proc)
        {
            foreach (var cell in _cells)
            {
                if (cell.hasFloor)
                {
                    proc(cell);
                }
            }
        }

        public void ForEachGridCellWithFloor(int floorindex, System.Action<GridCell> proc)
        {
            for (int x = mapleft; x < mapright; ++x)
            {
                GridCell cell = FindGridCell(new GridPos(x, floorindex));
                if (cell.hasFloor)
                {
                    proc(cell);
                }
            }
        }

        public void ForEachGridCellRecolorizable(System.Action<GridCell> proc)
        {
            foreach (var cell in _cells)
            {
                if (cell.isRecolorizable)
                {
                    proc(cell);
                }
            }
        }

        /// <summary>
        /// Visits each position in one row, valid or not for floors, from left to right.
        /// </summary>
        public void ForEachGridPos(int floorindex, GridPosFn proc)
        {
            for (int x = mapleft; x < mapright; ++x)
            {
                GridPos pos = new GridPos(x, floorindex);
                proc(pos);
            }
        }

        public void ForEachGridPos(GridPosFn proc)
        {
            for (int y = mapbottom; y < maptop; ++y)
            {
                for (int x = mapleft; x < mapright; ++x)
                {
                    GridPos pos = new GridPos(x, y);
                    proc(pos);
                }
            }
        }
        
        /// <summary>
        /// Shrinks each side by padding cells; padding 1 skips the outer ring of the board, and a
        /// padding of half the width or more visits nothing.
        /// </summary>
        public void ForEachGridPos(GridPosFn proc, int padding)
        {
            for (int y = mapbottom + padding, endy = maptop - padding; y < endy; ++y)
            {
                for (int x = mapleft + padding, endx = mapright - padding; x < endx; ++x)
                {
                    GridPos pos = new GridPos(x, y);
                    proc(pos);
                }
            }
        }

        /// <summary>
        /// Lists the units on one row that pass the test, reusing and clearing the caller's list
        /// when one is given.
        /// </summary>
        public List<Entity> CollectFloorEntities(int floorindex, System.Predicate<Entity> test, List<Entity> results = null)
        {
            EntityManager entman = Game.ctx.entityman;
            if (results == null)
            {
                results = new List<Entity>();
            }
            else
            {
                results.Clear();
            }

            // Only the last non-empty cell's id is remembered, so a unit covering several adjacent
            // cells is reported once.
            int lasteid = 0;
            for (int x = mapleft; x < mapright; ++x)
            {
                GridPos pos = new GridPos(x, floorindex);
                GridCell cell = FindGridCell(pos);

                int eid = cell.unitId;
                // An id of 0 marks an empty cell; empty cells leave lasteid unchanged.
                if (eid == 0 || eid == lasteid)
                    continue;

                Entity e = entman.Find(eid);
                if (e != null && test(e))
                {
                    results.Add(e);
                }

                // Recorded even when the test fails, so the rest of the same unit's cells are
                // skipped too.
                lasteid = eid;
            }

            return results;
        }

        /// <summary>
        /// Returns the leftmost floored cell on row 0, or null when that row has no floor; row 0
        /// must lie inside the board.
        /// </summary>
        public GridCell FindEntrance()
        {
            for (int x = mapleft; x < mapright; ++x)
            {
                GridPos pos = new GridPos(x, 0);
                GridCell cell = FindGridCell(pos);
                if (cell.hasFloor)
                {
                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// alreadyPlaced is reported by the cell and stays false on every early return.
        /// </summary>
        public bool CanAddFloor(GridPos gridpos, EntityTemplate template, out bool alreadyPlaced)
        {
            // placed vars
            alreadyPlaced = false;

            // Positions off the board and templates without placement data are rejected before any
            // setting is consulted.
            if (!IsGridPosValid(gridpos) || template.placement == null)
                return false;

            // cheat
            if (Game.serv.globals.settings.cheats.allowplacementanywhere)
                return true;

            // The cell decides, using the template's placement requirements.
            GridCell cell = FindGridCell(gridpos);

            // normally, can just test cell's floor addition
            return cell.CanAddFloor(template, template.placement.reqs, out alreadyPlaced);
        }

        /// <summary>
        /// The order matters: the floor is set first so that the endcap and wall updates see it.
        /// </summary>
        public void AddFloor(GridPos gridpos, bool instant, FloorType ft = FloorType.Default)
        {
            // add floor to grid
            GridCell cell = FindGridCell(gridpos);
            // Neighbouring endcaps depend on this cell's floor, so they are refreshed next.
            cell.AddFloor(ft);

            // update nearby endcaps
            UpdateEndcapsAround(gridpos);

            // update wall columns
            UpdateWall(cell);

            // start building
            Entity wall = Game.ctx.entityman.Find(cell.wallId);
            // UpdateWall has just created a wall if one was missing, because the cell now has a
            // floor, so this lookup finds it.
            wall.components.placement.StartBuilding(instant);
        }

        /// <summary>
        /// With shutdown set, neighbours are left untouched and only this cell's endcap is reset.
        /// </summary>
        public void ClearFloor(GridCell cell, bool shutdown)
        {
            // clear cell on cell
            cell.RemoveFloor();

            // clear endcaps
            if (shutdown)
            {
                // A null grid is passed so the cell resets its endcap without examining
                // neighbours.
                cell.UpdateEndcap(null, new GridPos(0,0));
            }
            else
            {
                // update this endcap pair
                UpdateEndcap(cell.pos, false);

                // update surrounding endcaps
                UpdateEndcapsAround(cell.pos);
            }

            // remove wall column
            UpdateWall(cell);
        }

        /// <summary>
        /// Refreshes endcaps on cells next to pos and rebuilds their walls; neighbours off the
        /// board are skipped by UpdateEndcap.
        /// </summary>
        private void UpdateEndcapsAround(GridPos pos)
        {
            // update side endcaps
            UpdateEndcap(pos.Add(-1, 0), true);
            // The left and right neighbours are refreshed on every row.
            UpdateEndcap(pos.Add(1, 0), true);

            // handle top endcaps
            if (pos.y >= 0)
            {
                // Cells in the row above are refreshed only for rows at or above 0; a floor at y=2
                // refreshes (x-1..x+1, 3).
                UpdateEndcap(pos.Add(-1, 1), true);
                UpdateEndcap(pos.Add(0, 1), true);
                UpdateEndcap(pos.Add(1, 1), true);
            }

            // handle bottom endcaps
            if (pos.y <= 0)
            {
                // The cell below is refreshed only for rows at or below 0; a floor at y=0 updates
                // both above and below.
                UpdateEndcap(pos.Add(0, -1), true);
            }
        }

        #region wallpaper

        /// <summary>
        /// A cell needs a wall before it can take wallpaper.
        /// </summary>
        public bool CanSetWallpaper(GridPos pos, WallpaperConfig wallpaper)
        {
            GridCell cell = FindGridCell(pos);
            if (!cell.hasWall)
                return false;

            // special floors have their own walls
            if (cell.floorType != FloorType.Default)
            {
                // Non-default floors follow the lobby rules only, whatever unit they hold.
                return CanSetWallpaperSpecial(cell, wallpaper);
            }

            if (cell.hasUnit)
            {
                Entity unit = Game.ctx.entityman.Find(cell.unitId);

                // Clearing wallpaper is allowed under any unit, even before the wall has finished
                // building.
                if (wallpaper.id == WallpaperConfig.NO_WALLPAPER_ID)
                    return true;

                // Otherwise the unit's config must allow wallpaper beneath it.
                if (!unit.config.placement.allowswallpaperunder)
                    return false;
            }

            // Wallpaper cannot go on a wall that still needs building.
            Entity wall = Game.ctx.entityman.Find(cell.wallId);
            if (wall.components.placement.NeedsToBeBuilt())
                return false;

            return true;
        }

        /// <summary>
        /// Tall lobby bottoms take only bottom lobby wallpaper, middle and top take only
        /// middle-or-top wallpaper, and any other special floor type is refused.
        /// </summary>
        private bool CanSetWallpaperSpecial(GridCell cell, WallpaperConfig wallpaper)
        {
            if (cell.floorType == FloorType.TallLobbyBottom)
            {
                return (wallpaper.lobbytype == WallpaperConfig.LobbyType.Bottom);
            }

            if (cell.floorType == FloorType.TallLobbyMiddle || cell.floorType == FloorType.TallLobbyTop)
            {
                return (wallpaper.lobbytype == WallpaperConfig.LobbyType.MiddleOrTop);
            }
            
            return false;
        }
        
        /// <summary>
        /// Stores the wallpaper id on the wall entity's floor data; a missing wall ends the call,
        /// with an error logged unless wallpaper is being cleared.
        /// </summary>
        public void SetWallpaper(GridPos pos, WallpaperConfig wallpaper)
        {
            bool set_null = (wallpaper.id == WallpaperConfig.NO_WALLPAPER_ID);

            GridCell cell = FindGridCell(pos);
            Entity wall = Game.ctx.entityman.Find(cell.wallId);
            if (wall == null)
            {
                // wall can be deleted by another system on same thread but is awaiting deletion
                if (set_null)
                    return;
        
                // missing wall??
                Logger.Error("Missing wall while setting wallpaper at " + pos);
                return;
            }

            wall.data.floor.wallpaperid = wallpaper.id;

            // Neighbours are refreshed too, since their sprites depend on this wall.
            UpdateWall(cell, true);
        }

        #endregion

        #region floor

        private void UpdateWall(GridCell cell)
        {
            UpdateWall(cell, false);
        }

        /// <summary>
        /// Keeps a wall entity present exactly while the cell has a floor or any endcap.
        /// </summary>
        public void UpdateWall(GridCell cell, bool checkNeighbors)
        {
            // if cell has floor or endcap, create a wall column, else destroy it
            if (cell.hasFloor || cell.hasEndcapAny)
            {
                if (!cell.hasWall)
                {
                    CreateWallEntity(cell);
                }

                UpdateWallSprite(cell);

                // Only the left and right neighbours' sprites are refreshed.
                if (checkNeighbors)
                {
                    TryUpdateNeighborSprite(cell, -1, 0);
                    TryUpdateNeighborSprite(cell, 1, 0);
                }
            }
            else if (cell.hasWall)
            {
                DestroyWallEntity(cell);
            }

            // notify listeners that this cell changed
            onFloorChanged.Invoke(cell);
        }

        /// <summary>
        /// Skips neighbours that are off the board or have no wall.
        /// </summary>
        private void TryUpdateNeighborSprite(GridCell cell, int dx, int dy)
        {
            GridCell neighborCell = FindGridCellOrNull(cell.pos.Add(dx, dy));
            if (neighborCell != null && neighborCell.hasWall)
            {
                UpdateWallSprite(neighborCell);
            }
        }

        private void UpdateEndcap(GridPos pos, bool updatewall)
        {
            GridCell cell = FindGridCellOrNull(pos);
            if (cell != null)
            {
                // The cell computes its own endcap from this grid and its position.
                cell.UpdateEndcap(this, pos);
                if (updatewall)
                {
                    UpdateWall(cell);
                }
            }
        }

        /// <summary>
        /// Spawns a "floor-base" entity at the cell's world position and records its id in the
        /// cell.
        /// </summary>
        private void CreateWallEntity(GridCell cell)
        {
            WorldPos wallpos = GridPosToWorldPos(cell.pos);

            Entity wall = _board.CreateEntity("floor-base", wallpos, true, null);

            cell.SetWallId(wall.id);
        }

        private void UpdateWallSprite(GridCell cell)
        {
            Entity wall = Game.ctx.entityman.Find(cell.wallId);
            wall.components.floor.UpdateWallpaper(cell);
        }

        /// <summary>
        /// The id is cleared before the entity is destroyed, so the cell no longer refers to it
        /// even when the entity is already gone.
        /// </summary>
        private void DestroyWallEntity(GridCell cell)
        {
            Entity wall = Game.ctx.entityman.Find(cell.wallId);

            cell.ClearWallId();

            if (wall != null)
            {
                _board.DestroyEntity(wall, true, "destroy-wall");
            }
        }


        #endregion

        #region debugging

        /// <summary>
        /// Refreshes neighbours around every non-empty cell, so a cell may be refreshed several
        /// times.
        /// </summary>
        public void DebugUpdateAllEndcaps()
        {
            ForEachGridCell((GridCell cell) => {
                if (cell.hasAnything)
                {
                    UpdateEndcapsAround(cell.pos);
                }
            });
        }

        #endregion

        #region tile functions

        /// <summary>
        /// Checks run in order: board bounds, floor-type rules from GridUtil, then the cell's own
        /// unit checks against the footprint root.
        /// </summary>
        private GridAddResult CanInsertIntoCell(GridPos pos, EntityTemplate tmpl, PlacementReqs reqs, GridPos root)
        {
            if (!IsGridPosValid(pos))
            {
                return GridAddResult.FailOutOfBounds;
            }

            GridCell cell = FindGridCell(pos);

            // cell-bound validation
            GridAddResult result = GridUtil.ValidateFloorPlacement(cell, tmpl);
            if (result != GridAddResult.Success)
            {
                return result;
            }

            // unit validation
            return cell.CanAddUnit(tmpl, reqs, root);
        }

        /// <summary>
        /// The cell gets a floor along with the unit only when the entity's floor-type overrides
        /// have one matching this position relative to root.
        /// </summary>
        private void DoInsertIntoCell(Entity e, GridPos root, GridPos pos)
        {
            GridCell cell = FindGridCell(pos);
            int entityId = e.id;
            bool withfloor = false;
            FloorType ft = FloorType.Default;
            if (e.config.placement.hasFloorTypeOverrides)
            {
                FloorOverride ov = e.config.placement.floortypes.FindOverrideByPosition(root, pos);
                if (ov != null)
                {
                    withfloor = true;
                    ft = ov.type;
                }
            }

            cell.AddUnit(
                entityId,
                withfloor,
                ft
            );

            // Endcaps change only when the unit brings a floor.
            if (withfloor)
            {
                UpdateEndcap(pos, false);
                UpdateEndcapsAround(pos);
            }

            // The wall is updated with neighbours even when no floor was added, so the wall sprite
            // can react to the unit.
            UpdateWall(cell, true);
        }

        /// <summary>
        /// With shutdown set, only the cell's contents change and no endcap or wall work is done.
        /// </summary>
        private void DoRemoveFromCell(Entity e, GridPos root, GridPos pos, bool shutdown)
        {
            GridCell cell = FindGridCell(pos);

            // Uses the config-level flag, without the per-position lookup done on insert.
            bool withFloor = (e.config.placement.hasFloorTypeOverrides);
            cell.RemoveUnit(withFloor, FloorType.Default);

            if (!shutdown)
            {
                if (withFloor)
                {
                    UpdateEndcap(pos, false);
                    UpdateEndcapsAround(pos);
                }

                UpdateWall(cell, true);
            }
        }

        /// <summary>
        /// Scans the footprint from root rightward and upward and returns the first failure; size
        /// 2x3 at root (4,1) checks x 4..5 and y 1..3.
        /// </summary>
        public GridCell.GridAddResult CanInsertIntoFootprint(GridPos root, EntityTemplate template, PlacementReqs reqs)
        {
            GridPos size = template.placement.size;
            GridPos gridpos = root;
            // A zero size on either axis skips the loops and gives Success.
            for (int y = root.y, endy = root.y + size.y; y < endy; ++y)
            {
                gridpos.y = y;
                for (int x = root.x, endx = root.x + size.x; x < endx; ++x)
                {
                    gridpos.x = x;
                    GridAddResult result = CanInsertIntoCell(gridpos, template, reqs, root);
                    if (result != GridAddResult.Success)
                    {
                        return result;
                    }
                }
            }

            return GridAddResult.Success;
        }

        /// <summary>
        /// Writes the entity into every footprint cell in the same order as the check; run
        /// CanInsertIntoFootprint first, since cells are not bounds-checked here.
        /// </summary>
        public void DoInsertIntoFootprint(GridPos root, Entity e)
        {
            GridPos size = e.config.placement.size;
            GridPos gridpos = root;
            for (int y = root.y, endy = root.y + size.y; y < endy; ++y)
            {
                gridpos.y = y;
                for (int x = root.x, endx = root.x + size.x; x < endx; ++x)
                {
                    gridpos.x = x;
                    DoInsertIntoCell(e, root, gridpos);
                }
            }
        }
        /// <summary>
        /// Mirrors DoInsertIntoFootprint over the same footprint cells.
        /// </summary>
        public void DoRemoveFromFootprint(GridPos root, Entity e, bool shutdown)
        {
            GridPos size = e.config.placement.size;
            GridPos gridpos = root;
            for (int y = root.y, endy = root.y + size.y; y < endy; ++y)
            {
                gridpos.y = y;
                for (int x = root.x, endx = root.x + size.x; x < endx; ++x)
                {
                    gridpos.x = x;
                    DoRemoveFromCell(e, root, gridpos, shutdown);
                }
            }
        }

        #endregion

        #region picking

        /// <summary>
        /// Null when the world position falls outside the board.
        /// </summary>
        public GridCell PickCellUnderCursor(WorldPos worldpos)
        {
            GridPos gridpos = WorldPosToGridPos(worldpos);
            if (!IsGridPosValid(gridpos))
                return null;

            GridCell cell = FindGridCell(gridpos);
            return cell;
        }

        /// <summary>
        /// Peeps take priority, then the cell's unit, then its wall.
        /// </summary>
        public Entity PickEntityUnderCursor(WorldPos worldpos)
        {
            GridCell cell = PickCellUnderCursor(worldpos);
            if (cell == null)
                return null;

            GridPosF gridposf = WorldPosToGridPosFSnapping(worldpos);

            // 1) peeps
            Entity peep = Game.ctx.board.peeppos.FindPeepUnderCursor(gridposf, worldpos);
            if (peep != null)
                return peep;

            // find wall/unit
            Entity unitEntity = null;
            float bestdepth = float.PositiveInfinity;
            // Only one candidate is tried: a unit hides the wall even when the unit cannot be
            // selected.
            int assumedHoverEntityId = cell.hasUnit ? cell.unitId : (cell.hasWall ? cell.wallId : 0);
            if (assumedHoverEntityId != 0)
            {
                var entity = Game.ctx.entityman.Find(assumedHoverEntityId);
                var depth = GetEntityDepthIfSelectable(entity, assumedHoverEntityId);
                // Depth is infinity for a missing or unselectable entity, so this comparison only
                // accepts a selectable candidate.
                if (depth < bestdepth)
                {
                    bestdepth = depth;
                    unitEntity = entity;
                }
            }

            return unitEntity;
        }

        /// <summary>
        /// Gives the entity's selection depth, or infinity when it is missing or not selectable;
        /// only a missing entity logs a warning.
        /// </summary>
        private float GetEntityDepthIfSelectable(Entity e, int eid)
        {
            if (e != null && e.config.selection != null && e.config.selection.selectable)
            {
                return e.config.selection.FindSelectionDepth();
            }

            if (e == null)
                Logger.Warning("Missing entity id " + eid);

            return float.PositiveInfinity;
        }

        #endregion

        #region save/load

        /// <summary>
        /// Only cells flagged as needing saving are written, each as its own table under "cells".
        /// </summary>
        public Hashtable Save()
        {
            return new Hashtable() {
                { "cells", new ArrayList(
                    _cells
                    .Where((GridCell cell) => cell.needsToBeSaved)
                    .Select((GridCell cell) => cell.Save())
                    .ToArray()
                ) }
            };
        }
        
        /// <summary>
        /// Without a "cells" key, the cells keep their current contents.
        /// </summary>
        public void Load(Hashtable data)
        {
            if (data.ContainsKey("cells"))
            {
                ArrayList cells = Game.serv.serializer.Deserialize(data["cells"], typeof(ArrayList)) as ArrayList;
                if (cells != null)
                {
                    for (int i = 0, n = cells.Count; i < n; ++i)
                    {
                        Hashtable def = cells[i] as Hashtable;
                        // Each saved cell is matched back to the grid by its "pos" entry.
                        def.DeserializeSingleKey<GridPos>("pos", (GridPos p) =>
                        {
                            GridCell cell = FindGridCellOrNull(p);
                            cell.Load(def);
                        });
                    }
                }
            }
        }
        
        public void OnBeforeSave()
        {
        }

        /// <summary>
        /// Reconciles cell ids with the entities that exist after loading.
        /// </summary>
        public void OnAfterLoad()
        {
            var entman = Game.ctx.entityman;
            foreach (var cell in _cells)
            {
                // Units whose entities are gone are removed, with true passed for the floor flag.
                if (cell.hasUnit && !entman.ContainsEntityWithId(cell.unitId))
                {
                    cell.RemoveUnit(true, FloorType.Default);
                }

                if (cell.hasWall && !entman.ContainsEntityWithId(cell.wallId))
                {
                    cell.ClearWallId();
                }

                // Surviving walls refresh their sprites; walls whose ids were dropped are not
                // recreated here.
                if (cell.hasWall)
                {
                    UpdateWallSprite(cell);
                }
            }
        }

        #endregion
    }
}
