/*
 * One cell of the board grid: whether it has a floor (and which kind), the unit standing in it,
 * the wall entity drawn behind it and the exterior endcap piece (side wall, roof, pylon) it shows.
 */
using System.Collections;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using PlacementReqs = Game.Systems.Requirements.PlacementRequirements;

namespace Game.Session.Board
{
    /// <summary>
    /// Cell state lives in _data, which is the part that is saved. The properties below read it,
    /// and the Add/Remove methods and UpdateEndcap change it.
    /// </summary>
    public class GridCell
    {
        public enum GridAddResult
        {
            Unknown,
            Success,
            FailOutOfBounds,
            FailUnitExists,
            FailAnyFloorNeeded,
            FailFinishedFloorNeeded,
            FailCantBuildInSkybridge,
            FailCantBuildInLobby,
            FailRequireLobbyCeiling,
            FailRequireCeilingToHang,
            FailRequireFloorToStand,
            FailRequirements,
        }

        public GridPos pos { get; private set; }

        /// <summary>
        /// Release replaces this with a fresh empty value, which leaves the cell with no floor,
        /// unit, wall or cap.
        /// </summary>
        private GridCellData _data;
        // true when the floor was made by the unit's floor type override, so removing the unit removes it
        private bool _unitfloor;

        public bool hasFloor { get { return _data.hasFloor; } }
        public FloorType floorType { get { return _data.floorType; } }
        public int unitId { get { return _data.unitId; } }
        public int wallId { get { return _data.wallId; } }
        public Endcap getEndcapType { get { return _data.cap; } }

        /// <summary>
        /// An id of 0 means no unit; the wall id uses the same rule.
        /// </summary>
        public bool hasUnit { get { return _data.unitId != 0; } }
        public bool hasWall { get { return _data.wallId != 0; } }
        public bool hasFloorNormal { get { return _data.hasFloor && _data.floorType == FloorType.Default; } }
        public bool hasLobby { get { return _data.hasFloor && IsLobbyType(_data.floorType); } }
        // a floor something can stand on or be built upon
        public bool supporting { get { return _data.hasFloor; } }

        public bool hasEndcapAny { get { return _data.cap != Endcap.None; } }
        public bool hasEndcapLeft { get { return _data.cap == Endcap.Left || _data.cap == Endcap.Both; } }
        public bool hasEndcapRight { get { return _data.cap == Endcap.Right || _data.cap == Endcap.Both; } }
        public bool hasEndcapLeftRight { get { return hasEndcapLeft || hasEndcapRight; } }
        public bool hasAnything { get { return _data.hasFloor || hasUnit || hasWall || hasEndcapAny; } }
        /// <summary>
        /// Empty cells have nothing to save.
        /// </summary>
        public bool needsToBeSaved { get { return hasAnything; } }

        // exterior pieces take the sky tint of the time of day
        public bool isRecolorizable { get { return hasEndcapAny && !_data.hasFloor; } }

        // the leftmost piece of a skybridge (its left neighbor is building or empty)
        public bool skybridgeLeftEnd
        {
            get
            {
                // Example: a skybridge cell whose left neighbour is a Default floor is a left end.
                // So is one whose left neighbour is empty or outside the grid. A skybridge cell
                // with another skybridge cell on its left is not.
                if (!_data.hasFloor || _data.floorType != FloorType.Skybridge)
                    return false;
                GridCell left = GetLeftNeighbor();
                return left == null || !left.hasFloor || left.hasFloorNormal;
            }
        }

        public static bool IsLobbyType(FloorType ft)
        {
            return ft == FloorType.TallLobbyBottom || ft == FloorType.TallLobbyMiddle || ft == FloorType.TallLobbyTop;
        }

        public void Initialize(GridPos pos)
        {
            this.pos = pos;
            _data = new GridCellData();
            _unitfloor = false;
        }

        public void Release()
        {
            _data = new GridCellData();
        }

        #region neighbors

        /// <summary>
        /// Neighbours are looked up in the session's board grid and are null past the grid's edge.
        /// UpdateEndcap instead uses the grid it is given.
        /// </summary>
        public GridCell GetLeftNeighbor() { return Game.ctx.board.grid.FindGridCellOrNull(pos.Add(-1, 0)); }
        public GridCell GetRightNeighbor() { return Game.ctx.board.grid.FindGridCellOrNull(pos.Add(1, 0)); }
        public GridCell GetUpNeighbor() { return Game.ctx.board.grid.FindGridCellOrNull(pos.Add(0, 1)); }
        public GridCell GetDownNeighbor() { return Game.ctx.board.grid.FindGridCellOrNull(pos.Add(0, -1)); }

        #endregion

        #region floor and units

        /// <summary>
        /// alreadyPlaced is set before the checks, so a caller can tell an existing floor apart
        /// from other failures. A unit in the cell also blocks the floor. A null reqs allows
        /// placement.
        /// </summary>
        public bool CanAddFloor(EntityTemplate template, PlacementReqs reqs, out bool alreadyPlaced)
        {
            alreadyPlaced = _data.hasFloor;
            if (_data.hasFloor || hasUnit)
                return false;

            return reqs == null || reqs.CanPlace(template, this, pos);
        }

        public void AddFloor(FloorType ft)
        {
            _data.hasFloor = true;
            _data.floorType = ft;
            _data.cap = Endcap.None;
        }

        public void RemoveFloor()
        {
            _data.hasFloor = false;
            _data.floorType = FloorType.Default;
            _unitfloor = false;
        }

        public GridAddResult CanAddUnit(EntityTemplate tmpl, PlacementReqs reqs, GridPos root)
        {
            if (hasUnit)
                return GridAddResult.FailUnitExists;

            // ownfloor is true when the template's floor type override covers this cell, found
            // from the entity's root and this cell's position.
            bool ownfloor = tmpl.placement.hasFloorTypeOverrides &&
                tmpl.placement.floortypes.FindOverrideByPosition(root, pos) != null;

            // nothing floats in the air: above and below street level a floor is needed
            if (!_data.hasFloor && !ownfloor && pos.y != 0)
                return GridAddResult.FailAnyFloorNeeded;

            // A floor whose wall entity still needs to be built counts as unfinished, so units
            // can't be added there yet.
            if (_data.hasFloor && hasWall)
            {
                Entity wall = Game.ctx.entityman.Find(_data.wallId);
                if (wall != null && wall.components.placement != null && wall.components.placement.NeedsToBeBuilt())
                    return GridAddResult.FailFinishedFloorNeeded;
            }

            // Requirements are checked against the entity's root position, not this cell's
            // position.
            if (reqs != null && !reqs.CanPlace(tmpl, this, root))
                return GridAddResult.FailRequirements;

            return GridAddResult.Success;
        }

        /// <summary>
        /// _unitfloor records whether the unit created the floor. If the cell already had a floor,
        /// it stays false, and that floor survives RemoveUnit.
        /// </summary>
        public void AddUnit(int entityId, bool withfloor, FloorType ft)
        {
            _data.unitId = entityId;
            if (withfloor)
            {
                _unitfloor = !_data.hasFloor;
                _data.hasFloor = true;
                _data.floorType = ft;
                _data.cap = Endcap.None;
            }
        }

        /// <summary>
        /// The floor type is set to ft even when the floor stays. hasFloor is cleared only when
        /// AddUnit created the floor.
        /// </summary>
        public void RemoveUnit(bool withFloor, FloorType ft)
        {
            _data.unitId = 0;
            if (withFloor)
            {
                _data.floorType = ft;
                if (_unitfloor)
                {
                    _data.hasFloor = false;
                }
                _unitfloor = false;
            }
        }

        public void SetWallId(int id) { _data.wallId = id; }
        public void ClearWallId() { _data.wallId = 0; }

        #endregion

        #region endcaps

        // Works out the exterior piece this cell shows from its neighbors; a null grid clears it.
        public void UpdateEndcap(Grid grid, GridPos at)
        {
            // A cell with a floor shows no exterior piece. Neither does any cell when no grid is
            // given.
            if (grid == null || _data.hasFloor)
            {
                _data.cap = Endcap.None;
                return;
            }

            bool left = HasFloorAt(grid, at.Add(-1, 0));
            bool right = HasFloorAt(grid, at.Add(1, 0));
            // Example: floor only on the left gives Right, floor only on the right gives Left, and
            // floor on both sides gives Both.
            if (left || right)
            {
                // Left: the cell at the left end of a building (its right neighbor has floor)
                _data.cap = (left && right) ? Endcap.Both : (right ? Endcap.Left : Endcap.Right);
                return;
            }

            bool below = HasFloorAt(grid, at.Add(0, -1));
            // Above street level, a cell with a floor directly below is roof. Floor below-left
            // only gives TopRight, below-right only gives TopLeft, both give TopMiddle, and
            // neither gives TopBoth.
            if (at.y > 0 && below)
            {
                bool belowleft = HasFloorAt(grid, at.Add(-1, -1));
                bool belowright = HasFloorAt(grid, at.Add(1, -1));
                if (belowleft && belowright) _data.cap = Endcap.TopMiddle;
                else if (belowleft) _data.cap = Endcap.TopRight;
                else if (belowright) _data.cap = Endcap.TopLeft;
                else _data.cap = Endcap.TopBoth;
                return;
            }

            // This is reached only when there is no floor beside the cell or directly below it.
            // Here only the diagonal cells below can make a corner.
            if (at.y > 0)
            {
                // roof corner above a side endcap
                bool dl = HasFloorAt(grid, at.Add(-1, -1));
                bool dr = HasFloorAt(grid, at.Add(1, -1));
                if (dl && dr) { _data.cap = Endcap.LTopBoth; return; }
                if (dl) { _data.cap = Endcap.LTopRight; return; }
                if (dr) { _data.cap = Endcap.LTopLeft; return; }
            }

            // A basement cell with a floor directly above it shows a pylon.
            if (at.y < 0 && HasFloorAt(grid, at.Add(0, 1)))
            {
                _data.cap = Endcap.BasementPylon;
                return;
            }

            _data.cap = Endcap.None;
        }

        private static bool HasFloorAt(Grid grid, GridPos at)
        {
            GridCell cell = grid.FindGridCellOrNull(at);
            return cell != null && cell.hasFloor;
        }

        #endregion

        #region save/load

        public Hashtable Save()
        {
            return new Hashtable() {
                { "pos", Game.serv.serializer.Serialize(pos, false) },
                { "data", Game.serv.serializer.Serialize(_data, false) },
                { "unitfloor", _unitfloor },
            };
        }

        /// <summary>
        /// pos is not read back, so the cell keeps the position given to Initialize. A missing
        /// "data" entry keeps the current data, and a missing "unitfloor" entry gives false.
        /// </summary>
        public void Load(Hashtable def)
        {
            if (def.ContainsKey("data"))
            {
                _data = (GridCellData)Game.serv.serializer.Deserialize(def["data"], typeof(GridCellData));
            }
            _unitfloor = def.ContainsKey("unitfloor") && System.Convert.ToBoolean(def["unitfloor"]);
        }

        #endregion
    }
}
