/*
 * Paints floor cells in one of three build modes, each with its own cursor and floor templates,
 * floor type and validation callback. Default mode checks each cell through the grid's
 * CanAddFloor. Extended and Skybridge mark validity as dirty on mouse down and drag, and
 * RecheckValid then rebuilds a per-column flag array across the horizontal span between the mask's
 * start and end. Edge-valid columns are found first, and validity then spreads left-to-right and
 * right-to-left through columns that pass the callback. Once the mask is built, CanPaintAt reads
 * those flags; painting adds floor and, for skybridges, refreshes a wall two cells to the right.
 */
using System;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Session.Input
{
    public class AddFloorInputMode : AbstractMaskingInputMode
    {
        /// <summary>
        /// Orders the mask ends by x, with an inclusive width. For example, start x 7 and end x 4
        /// give left 4, right 7 and width 4.
        /// </summary>
        private class ValidEnds
        {
            public GridPos left;
            private GridPos _right;
            public int width { get { return _right.x - left.x + 1; } }

            public void Reevaluate(MaskingMarkers mask)
            {
                if (mask.start.x <= mask.end.x)
                {
                    left = mask.start;
                    _right = mask.end;
                }
                else
                {
                    _right = mask.start;
                    left = mask.end;
                }
            }
        }

        /// <summary>
        /// Holds one flag per column, indexed by the x offset from `_ends.left`, with 256 slots.
        /// </summary>
        private bool[] _valid = new bool[16*16];
        protected FloorType _ft { get; private set; }
        protected EntityTemplate _floortemplate;
        private ValidEnds _ends = new ValidEnds();
        private BuildMode _bm;
        /// <summary>
        /// This is null in Default mode, and RecheckValid then does nothing.
        /// </summary>
        private Func<GridCell, bool> _callback;
        /// <summary>
        /// Set by mouse down and drag, so repeated CanPaintAt calls reuse one computation until the
        /// pointer changes the span.
        /// </summary>
        private bool _dirty = false;

        public AddFloorInputMode(BuildMode bm = BuildMode.Default)
        {
            _bm = bm;
            switch (bm)
            {
                case BuildMode.Default:
                    _ft = FloorType.Default;
                    _cursortemplate = ctx.entityman.FindTemplate("floor-cursor");
                    _floortemplate = ctx.entityman.FindTemplate("floor-base");
                    break;
                case BuildMode.Extended:
                    _ft = FloorType.Default;
                    _cursortemplate = ctx.entityman.FindTemplate("extended-cursor");
                    _floortemplate = ctx.entityman.FindTemplate("extended-base");
                    _callback = ValidateExtended;
                    break;
                case BuildMode.Skybridge:
                    _ft = FloorType.Skybridge;
                    _cursortemplate = ctx.entityman.FindTemplate("skybridge-cursor");
                    _floortemplate = ctx.entityman.FindTemplate("skybridge-base");
                    _callback = FloorCheck.ValidateSkybridgePlacement;
                    break;
            }
        }

        private bool IsValid(GridPos pos)
        {
            // Only the x offset is used; the row is ignored.
            return _valid[pos.x - _ends.left.x];
        }

        public override void GetInfoText(out string title, out string body, out bool delete)
        {
            // Default mode has no hint, so its body holds only the cost line appended below.
            title = body = string.Empty;
            delete = false;

            switch (_bm)
            {
                case BuildMode.Default:
                    title = Loc.Get("ui.mode.addfloor");
                    break;
                case BuildMode.Extended:
                    title = Loc.Get("ui.mode.addfloor.ctitle");
                    body = Loc.Get("ui.mode.addfloor.chint");
                    break;
                case BuildMode.Skybridge:
                    title = Loc.Get("ui.mode.addfloor.stitle");
                    body = Loc.Get("ui.mode.addfloor.shint");
                    break;
            }

            Money cost = GetTotalMaskedCost();

            int size = GetTotalValidSize();
            body += Loc.Get("ui.mode.addfloorcost", "cost", Loc.Money(cost), "size", size);
        }

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            ctx.hud.lots.ShowLotDisplay(true);
        }

        public override void OnHandlerDeactivated()
        {
            ctx.hud.lots.ShowLotDisplay(false);
            base.OnHandlerDeactivated();
        }

        protected override void DoMouseDown(UnityEngine.Vector2 pos)
        {
            _dirty = true;
            base.DoMouseDown(pos);
            // The recheck runs only once the base handler has started the mask.
            if (_callback != null && _mask.isstarted) RecheckValid();
        }


        protected override void DoDragMove(UnityEngine.Vector2 scrpos, UnityEngine.Vector2 lastpos)
        {
            _dirty = true;
            base.DoDragMove(scrpos, lastpos);
            if (_callback != null && _mask.isstarted) RecheckValid();
        }

        private void RecheckValid()
        {
            if (_callback == null || !_dirty) return;
            // reevaluate if valid

            _ends.Reevaluate(_mask);
            // Only the current span is cleared; slots beyond it keep old values and are not read.
            for (int i = 0, size = _ends.width; i < size; ++i)
            {
                _valid[i] = false;
            }

            GridCell cell;
            // First pass: Extended columns pass on the callback alone; other columns must be
            // floorless, sit beside a supporting cell and pass the callback.
            for (int i = 0, count = _ends.width; i < count; ++i)
            {
                cell = ctx.board.grid.FindGridCellOrNull(_ends.left.Add(i, 0));
                _valid[i] = CheckEdge(cell);
            }
            // A column that passes the callback becomes valid when its left neighbour is valid.
            // For example, if only column 0 of 4 is edge-valid, all four end up valid.
            for (int i = 0, count = _ends.width; i < count; ++i)
            {
                if (_valid[i]) continue;
                // check the middle ones
                cell = ctx.board.grid.FindGridCellOrNull(_ends.left.Add(i, 0));
                _valid[i] = (cell != null && i > 0 && _valid[i - 1] && _callback(cell));
            }

            // Spreads leftward instead. For example, if only column 3 is edge-valid, columns 2, 1
            // and 0 fill in.
            for (int i = _ends.width - 1; i >= 0; --i)
            {
                if (_valid[i]) continue;
                // check the middle ones
                cell = ctx.board.grid.FindGridCellOrNull(_ends.left.Add(i, 0));
                _valid[i] = (cell != null && i < _ends.width - 1 && _valid[i + 1] && _callback(cell));
            }

            _dirty = false;
        }

        private bool CheckEdge(GridCell cell)
        {
            if (cell == null) return false;
            if (_bm == BuildMode.Extended) return _callback(cell);

            if (cell.hasFloor) return false;
            var left = cell.GetLeftNeighbor();

            if (left != null && left.supporting)
            {
                return _callback(cell);
            }

            var right = cell.GetRightNeighbor();

            if (right != null && right.supporting)
            {
                return _callback(cell);
            }

            return false;
        }

        /// <summary>
        /// Requires floor config on the template, a cell inside the lot with no floor and no unit,
        /// and a cell below that has normal floor or has floor within the template's extension
        /// range beneath it.
        /// </summary>
        private bool ValidateExtended(GridCell cell)
        {
            if (cell == null || _floortemplate == null || _floortemplate.floor == null)
            {
                return false;
            }

            if (!ctx.scenario.board.lot.IsInsideBoundaries(cell.pos))
            {
                return false;
            }

            if (cell.hasFloor || cell.hasUnit)
            {
                return false;
            }

            var down = cell.GetDownNeighbor();
            if (down == null)
            {
                return false;
            }

            return down.hasFloorNormal || Systems.Requirements.FloorCheck.FloorBelowWithinRange(cell, _floortemplate.floor.extension);
        }

        protected override Money GetCostAt(GridPos gridpos)
        {
            // The cost comes from a location-based config, so it can differ per cell.
            SmartValueLocationBasedConfig cfg = _floortemplate.floor.floorbuildcost;
            return (Money) cfg.Evaluate(gridpos, _floortemplate);
        }

        protected override bool CanPaintAt(GridPos gridpos)
        {
            RecheckValid();
            // Default mode, and any mode before the mask is built, falls back to the grid check;
            // the mismatch output is discarded.
            if (_bm != BuildMode.Default && _mask.isbuilt)
            {
                return IsValid(gridpos);
            }

            bool mismatch;
            return _grid.CanAddFloor(gridpos, _floortemplate, out mismatch);
        }

        protected override void PaintTileAt(GridPos gridpos)
        {
            _grid.AddFloor(gridpos, false, _ft);
            if (_ft == FloorType.Skybridge)
            {
                // Skybridge painting refreshes the wall of the cell two columns to the right, if
                // that cell exists.
                var wallcell = ctx.board.grid.FindGridCellOrNull(gridpos.Add(2, 0));
                if (wallcell != null)
                {
                    ctx.board.grid.UpdateWall(wallcell, false);
                }
            }
        }

        protected override string GetFailedPaintExplanation()
        {
            // Explanations are tried in order: floor-space cap, then cost, then a mode-specific
            // hint; an unknown mode yields null.
            if (!ctx.board.space.IsFloorSpaceUnderCap)
            {
                var area = Loc.Area(ctx.board.space.lotFloorSpaceCapCurrent);
                return Loc.Get("ui.mohint.floorspacecap", "area", area);
            }

            if (!CanPay())
            {
                Money cost = GetTotalMaskedCost();
                return Loc.Get("ui.mohint.cost") + "\n" + Loc.Get("ui.iconcostline", "text", cost, "icon", Loc.Get("ui.icon.cross"));
            }

            switch (_bm)
            {
                case BuildMode.Default:
                    return Loc.Get("ui.mohint.floor");
                case BuildMode.Extended:
                    return Loc.Get("ui.mohint.floor.extended");
                case BuildMode.Skybridge:
                    return Loc.Get("ui.mohint.skybridgefloor");
                default:
                    return null;
            }
        }
    }
}
