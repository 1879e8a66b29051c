/*
 * Provides a paint tool that lets the player drag a rectangle of grid cells, shows a marker entity
 * on each cell, and pays for and paints the valid cells after confirmation. MaskingMarkers holds
 * the rectangle corners and a pool of marker entities. Rebuild resizes the visible markers to the
 * cell count and recolours each one through the owning mode's CanPay and CanPaintAt. A mouse down
 * starts the mask, and dragging moves its end column. PayAndPaint opens a confirm box, and
 * ConfirmPayAndPaint charges the summed cost and paints each valid cell. Subclasses supply
 * per-cell cost, validity, painting and the failure message.
 */
using Game.Services;
using UnityEngine;

namespace Game.Session.Input
{
    using global::Game.Session.Board;
    using global::Game.Session.Entities;
    using global::Game.Session.Entities.Config;
    using global::Game.Session.Sim;
    using global::Game.Util;
    using System;
    using System.Collections.Generic;
    
    public abstract class AbstractMaskingInputMode : AbstractPaintInputMode
    {
        /// <summary>
        /// Keeps shown in row-major order of the rectangle, one entity per cell. Markers that are
        /// no longer needed go to hidden and are reused later, so they are not destroyed on every
        /// drag.
        /// </summary>
        public class MaskingMarkers
        {
            public bool isstarted, isbuilt;
            public GridPos start, end;
            public readonly AbstractMaskingInputMode input;
            public readonly EntityTemplate template;
            public readonly List<Entity> shown = new List<Entity>(32), hidden = new List<Entity>(32);

            public enum CheckResult { All, Some, None }

            public MaskingMarkers(AbstractMaskingInputMode input, EntityTemplate template)
            {
                this.input = input;
                this.template = template;
            }

            public void DoStart(GridPos start)
            {
                this.isstarted = true;
                // Start and end are equal at first, so Rebuild creates exactly one marker.
                this.start = this.end = start;
                this.Rebuild();
                this.isbuilt = true;
            }

            public void DoUpdate(GridPos end)
            {
                if(isstarted)
                {
                    this.end = end;
                    this.Rebuild();
                }
            }

            /// <summary>
            /// Uses start.y only. Since DoDragMove keeps end.y equal to start.y, the mask is a
            /// single row. For example, start (3,5) and end (7,5) give a centre of (5,5).
            /// </summary>
            public GridPosF MaskCenter { get { return new GridPosF((start.x + end.x) / 2f, start.y); } }

            public void Reset()
            {
                this.isstarted = false;
                this.start = this.end = default(GridPos);
                // Destroys the entities in both lists with destroyGameObject false, then clears
                // them, so the next DoStart builds a fresh pool.
                this.shown.ForEach(e => Game.ctx.entityman.DestroyEntity(e, destroyGameObject: false));
                this.hidden.ForEach(e => Game.ctx.entityman.DestroyEntity(e, destroyGameObject: false));
                this.shown.Clear();
                this.hidden.Clear();
            }

            public void Rebuild()
            {
                if(!isstarted) { return; }

                // The extents are inclusive and order-independent. Start x=7 and end x=3 give l=5.
                // With h=1 that makes t=5 markers.
                int l = Math.Abs(end.x - start.x) + 1, h = Math.Abs(end.y - start.y) + 1;
                var t = l * h;

                // Shrinking deactivates markers and pools them instead of destroying them.
                while(this.shown.Count > t)
                {
                    var e = this.shown.RemoveLast();
                    e.go.SetActive(false);
                    this.hidden.Add(e);
                }
                // Growing reuses pooled markers before asking the mode for a new cursor entity.
                while(this.shown.Count < t)
                {
                    if(this.hidden.Count == 0)
                    {
                        this.shown.Add(input.CreateCursorEntity(template));
                    }
                    else
                    {
                        var e = this.hidden.RemoveLast();
                        e.go.SetActive(true);
                        this.shown.Add(e);
                    }
                }

                // update
                this.CheckEveryMaskedPosition(this.UpdateMarker);
            }

            /// <summary>
            /// Walks the rectangle from its min corner, row by row, pairing each cell with
            /// shown[ii]. This relies on Rebuild having made shown.Count equal l*h. Returns All
            /// when every cell is valid, Some when at least one is valid, and None when no cell is
            /// valid or there are no markers.
            /// </summary>
            public CheckResult CheckEveryMaskedPosition(Func<GridPos, Entity, bool> callback)
            {
                if(this.shown.Count == 0) { return CheckResult.None; }

                int l = Math.Abs(end.x - start.x) + 1, h = Math.Abs(end.y - start.y) + 1;
                var t = l * h;
                var bx = Math.Min(start.x, end.x);
                var by = Math.Min(start.y, end.y);
                var ii = 0;
                var numvalid = 0;
                for(var y = by; y < by + h; ++y)
                {
                    for(var x = bx; x < bx + l; ++x)
                    {
                        var e = this.shown[ii++];
                        var valid = callback.Invoke(new GridPos(x, y), e);
                        if(valid) { ++numvalid; }
                    }
                }

                return numvalid == t ? CheckResult.All : (numvalid > 0 ? CheckResult.Some : CheckResult.None);
            }

            /// <summary>
            /// Uses the same traversal and the same count precondition as CheckEveryMaskedPosition,
            /// but adds up the callback values.
            /// </summary>
            public int SumEachMaskedPosition(Func<GridPos, Entity, int> callback)
            {
                if(this.shown.Count == 0) { return 0; }

                int l = Math.Abs(end.x - start.x) + 1, h = Math.Abs(end.y - start.y) + 1;
                var t = l * h;
                var bx = Math.Min(start.x, end.x);
                var by = Math.Min(start.y, end.y);
                var ii = 0;
                var sum = 0;
                for(var y = by; y < by + h; ++y)
                {
                    for(var x = bx; x < bx + l; ++x)
                    {
                        var e = this.shown[ii++];
                        sum += callback.Invoke(new GridPos(x, y), e);
                    }
                }

                return sum;
            }

            private bool UpdateMarker(GridPos pos, Entity marker)
            {
                var p = Game.ctx.board.grid.GridPosToWorldPos(pos);
                marker.components.sprite.MoveAnimation(p);

                // CanPay sums the cost over the whole mask, not just this cell. If the player
                // cannot afford the total, every marker shows as invalid.
                var cf = input.CanPay();
                var pf = input.CanPaintAt(pos);
                var valid = cf && pf;
                marker.components.sprite.SetColor(input.GetMarkerColor(valid), false);
                marker.components.sprite.SetAnimation(input.GetMarkerAnimation(valid), false, null);
                return valid;
            }
        }

        protected MaskingMarkers _mask;
        protected bool _isConfirmShowing;


        protected AbstractMaskingInputMode() { }

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            // The mask reuses the base class's cursor template for its markers, and the single
            // cursor is hidden because the markers replace it.
            this._mask = new MaskingMarkers(this, this._cursortemplate);
            this._cursor.go.SetActive(false);
        }

        public override void OnHandlerDeactivated()
        {
            // Markers are destroyed before base deactivation runs, while the mode is still active.
            this._mask.Reset();
            this._mask = null;
            base.OnHandlerDeactivated();
        }

        protected override void DoMouseDown(Vector2 pos)
        {
            base.DoMouseDown(pos);
            // A click while the confirm box is open discards the current mask. The check below
            // then starts a new mask at the click if it is inside the lot.
            if(_mask.isstarted && this._isConfirmShowing)
            {
                this._mask.Reset();
                this._isConfirmShowing = false;
            }

            if(!this._mask.isstarted)
            {
                var worldpos = Game.serv.camera.ScreenToWorldPos(pos, 0);
                var gridpos = this._grid.WorldPosToGridPos(worldpos);
                if(Game.ctx.scenario.board.lot.IsInsideBoundaries(gridpos))
                {
                    this._mask.DoStart(gridpos);
                }
            }
        }

        protected override void DoDragMove(Vector2 scrpos, Vector2 lastpos)
        {
            base.DoDragMove(scrpos, lastpos);
            if(this._mask.isstarted)
            {
                // Only x follows the cursor. y stays at the mask's current end row, so dragging
                // never adds rows.
                var cursorMaskPos = new GridPos(this._cursorpos.x, this._mask.end.y);
                if(Game.ctx.scenario.board.lot.IsInsideBoundaries(cursorMaskPos))
                {
                    this._mask.DoUpdate(cursorMaskPos);
                }
            }
        }

        protected override void DoUpdateCursorVisuals()
        {
            this._cursor.go.SetActive(false);
        }

        protected virtual Color GetMarkerColor(bool enabled)
        {
            return enabled ? Color.white : Color.red;
        }

        protected virtual string GetMarkerAnimation(bool valid)
        {
            return valid ? "default" : "error";
        }

        protected override bool CanPaint()
        {
            // Succeeds if at least one cell is paintable, even when others are not. Invalid cells
            // are just skipped when painting.
            return this._mask.isstarted && this._mask.CheckEveryMaskedPosition((pos, entity) => this.CanPaintAt(pos)) !=
                   MaskingMarkers.CheckResult.None;
        }

        protected override bool CanPay()
        {
            return Game.ctx.sim.player.CanSpend(this.GetTotalMaskedCost());
        }

        protected override void PayAndPaint()
        {
            if(!this._mask.isstarted) { return; }

            var cost = this.GetTotalMaskedCost();
            // The confirm box is anchored half a cell to the right of the drag end.
            var pos = ((GridPosF)this._mask.end).Add(0.5f, 0);
            this.ShowBoxConfirmCancel(cost, pos, 1, this.CancelPayAndPaint, this.ConfirmPayAndPaint);
            this._isConfirmShowing = true;
        }

        protected virtual void ConfirmPayAndPaint()
        {
            PlayPaintSound(true);
            // The cost is computed before any tile is painted, so it covers the cells that were
            // paintable at confirmation. Zero cost skips the player charge.
            var cost = this.GetTotalMaskedCost();
            if(cost != (Money)0) { this.PayForMask(cost, this._mask.MaskCenter); }
            this._mask.CheckEveryMaskedPosition((pos, entity) =>
            {
                // Each cell is checked again right before it is painted, so only currently valid
                // cells are painted.
                if(CanPaintAt(pos)) { PaintTileAt(pos); return true; }
                else { return false; }
            });
            // Clearing the mask and the confirm flag ends the operation, so the next click starts
            // a new one.
            this._mask.Reset();
            this._isConfirmShowing = false;
        }

        protected virtual void CancelPayAndPaint()
        {
            this._mask.Reset();
            this._isConfirmShowing = false;
        }

        protected override void OnFailedPaint(bool dragging)
        {
            // Nothing is shown for a null or empty explanation. Otherwise the mask is cancelled
            // next frame regardless of the message box callback.
            var expl = GetFailedPaintExplanation();
            if(!string.IsNullOrEmpty(expl))
            {
                ShowBoxWithMessage(expl, CancelPayAndPaint);
                Game.serv.audio.PlayUISFX(global::Assets.Code.Music.UIEffectType.CantBuildHere);
                TimerUtil.RunNextFrame(CancelPayAndPaint);
            }
        }

        protected virtual void PayForMask(Money total, GridPosF centroid)
        {
            Game.ctx.sim.player.DoAdd(total, GetMaskedSpendType(), centroid);
        }

        protected virtual Reason GetMaskedSpendType()
        {
            return Reason.BuildCost;
        }

        protected int GetTotalValidSize()
        {
            if(!this._mask.isstarted) { return 0; }
            // Counts paintable cells: each valid cell contributes 1, and the others contribute 0.
            return this._mask.SumEachMaskedPosition((pos, entity) => CanPaintAt(pos) ? 1 : 0);
        }

        protected Money GetTotalMaskedCost()
        {
            if(!this._mask.isstarted) { return (Money)0; }
            // Only paintable cells are charged, and each cell's Money is cast to int for the sum.
            // With five cells, three of them paintable at 10 each, the result is 30.
            return (Money)this._mask.SumEachMaskedPosition((pos, entity) => CanPaintAt(pos) ? (int)GetCostAt(pos) : 0);
        }

        protected override void OnFinish(bool successful)
        {
            base.OnFinish(successful);
            this.PlayPaintSound(false);
        }

        protected abstract Money GetCostAt(GridPos gridpos);
        protected abstract bool CanPaintAt(GridPos gridpos);
        protected abstract void PaintTileAt(GridPos gridpos);
        protected abstract string GetFailedPaintExplanation();
    }
}
