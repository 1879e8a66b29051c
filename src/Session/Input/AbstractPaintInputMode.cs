/*
 * Places things on the board grid by means of a cursor entity that follows the pointer. Activation
 * seeds a random generator from the elapsed sim seconds, caches the board grid, builds the cursor
 * from `_cursortemplate`, deselects everything and announces the start. Mouse down, mouse move and
 * drag each snap the cursor to the grid cell under the pointer and recolour it, and drags also pan
 * the view near the screen edges. Mouse up calls TryPaint, which needs the button down, no GUI
 * control holding the pointer, and both CanPaint and CanPay before it calls PayAndPaint and counts
 * the paint. Deactivation hides the confirm box, announces the end, passes the last paint outcome
 * to OnFinish, and destroys the cursor if it is still held.
 */
using System;
using Assets.Code.Music;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.Util;
using MideTra.Math;
using UnityEngine;
using AnimationLayer = Game.Entities.Config.AnimationLayer;

namespace Game.Session.Input
{
    public abstract class AbstractPaintInputMode : BaseInputMode
    {
        /// <summary>
        /// Set on activation and nulled on deactivation, so it is only usable while the mode is
        /// active.
        /// </summary>
        protected Grid                 _grid;
        /// <summary>
        /// Subclass constructors assign this before activation, and CreateCursor builds the cursor
        /// from it.
        /// </summary>
        protected EntityTemplate       _cursortemplate;
        /// <summary>
        /// When this is null, UpdateCursorPosition ignores input; DestroyEntityIfNotPlaced destroys
        /// it when it is non-null.
        /// </summary>
        protected Entity               _cursor;
        protected GridPos              _cursorpos;
        protected WorldPos             _mousepos;
        protected IRandom              _rng;
        /// <summary>
        /// Holds the outcome of the last TryPaint. CreateCursor resets it to false, and it is
        /// handed to OnFinish on deactivation.
        /// </summary>
        protected bool                 _successful;
        /// <summary>
        /// Counts successful paints; while it is zero, PlayPaintSound picks the start sound.
        /// </summary>
        protected int                  _paintcount;
        /// <summary>
        /// Edge margins in canvas units. Left 400 and bottom 150 are measured from the bottom-left
        /// corner; right 50 and top 110 are measured inward from the top-right corner.
        /// </summary>
        protected readonly Vector2 EDGE_SCROLL_BOTTOM_LEFT = new Vector2(400, 150);
        protected readonly Vector2 EDGE_SCROLL_TOP_RIGHT = new Vector2(50, 110);
        /// <summary>
        /// Pan applied per edge hit on each drag move, in canvas units per axis.
        /// </summary>
        private readonly Vector2 EDGE_SCROLL_GAIN = new Vector2(5, 5);

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            // Here this generator only picks random snap sound variants.
            _rng = new Xorshift();
            _rng.Init((uint) ctx.clock.elapsedSimSeconds);
            _grid = ctx.board.grid;
            CreateCursor();
            ctx.board.DoDeselectAll();
            ctx.events.Send(GameEventType.PaintModeAfterStarted);
        }

        public override void OnHandlerDeactivated()
        {
            HideConfirmBox();
            // The end event goes out before OnFinish and before cursor cleanup, so it is raised
            // while the cursor still exists.
            ctx.events.SendImmediate(GameEventType.PaintModeBeforeEnded);
            OnFinish(_successful);
            DestroyEntityIfNotPlaced();
            _grid = null;
            base.OnHandlerDeactivated();
        }

        protected override void DoDragStart(Vector2 pos)
        {
            base.DoDragStart(pos);
            HideConfirmBox();
        }

        protected override void DoDragMove(Vector2 scrpos, Vector2 lastpos)
        {
            // Unlike the other pointer handlers, this does not call the base drag handler; it only
            // pans near edges and moves the cursor.
            MaybeEdgeScroll(scrpos);
            UpdateCursorPosition(scrpos);
        }

        protected override void DoMouseDown(Vector2 scrpos)
        {
            base.DoMouseDown(scrpos);
            UpdateCursorPosition(scrpos);
        }

        protected override void DoMouseMove(Vector2 scrpos, Vector2 lastpos)
        {
            base.DoMouseMove(scrpos, lastpos);
            UpdateCursorPosition(scrpos);
        }

        protected override void DoMouseUp(Vector2 scrpos, bool wasDragging)
        {
            base.DoMouseUp(scrpos, wasDragging);
            UpdateCursorPosition(scrpos);
            // Painting happens only on release, after the cursor has been snapped to the release
            // point; the dragging flag passed here is always false.
            TryPaint(false);
        }

        public override bool OnCancel()
        {
            // Cancelling returns to the default mode and reports the cancel as handled.
            DefaultInputMode.Start();
            return true;
        }

        public abstract void GetInfoText(out string title, out string body, out bool delete);

        #region Paint Methods

        protected abstract bool CanPay();

        protected abstract bool CanPaint();

        protected abstract void PayAndPaint();

        public string cursorTemplateName {
            get { return _cursortemplate != null ? _cursortemplate.template : null; }
        }

        /// <summary>
        /// Screen and canvas bounds are divided by scaleFactor. For example, with scaleFactor 2, a
        /// pointer at screen x 600 is at canvas x 300, which is below 400, so the view pans with x
        /// +1. Each axis is tested on its own, so a corner pans diagonally, and the pan runs away
        /// from the edge that was hit.
        /// </summary>
        private void MaybeEdgeScroll(Vector2 scrpos)
        {
            var canvas = Util.UIUtil.FindCanvas().GetComponent<Canvas>();
            // The screen coordinates need to be converted to Canvas coordinates
            var posxy = scrpos / canvas.scaleFactor;
            // Convert the screen bounds to Canvas coordinates
            var screenmax = canvas.pixelRect.max / canvas.scaleFactor;
            if (posxy.x < EDGE_SCROLL_BOTTOM_LEFT.x) DoEdgeScroll(1, 0);
            if (posxy.x > (screenmax.x - EDGE_SCROLL_TOP_RIGHT.x)) DoEdgeScroll(-1, 0);
            if (posxy.y < EDGE_SCROLL_BOTTOM_LEFT.y) DoEdgeScroll(0, 1);
            if (posxy.y > (screenmax.y - EDGE_SCROLL_TOP_RIGHT.y)) DoEdgeScroll(0, -1);
        }

        private void DoEdgeScroll(float x, float y)
        {
            // For example, DoEdgeScroll(1, 0) becomes OnPan((5, 0)).
            var gain = new Vector2(x*EDGE_SCROLL_GAIN.x, y*EDGE_SCROLL_GAIN.y);
            OnPan(gain);
        }

        protected virtual void CreateCursor()
        {
            // Resetting here means a mode left without any paint reports failure to OnFinish.
            _successful = false;
            _cursor = CreateCursorEntity(_cursortemplate);
        }

        protected virtual Entity CreateCursorEntity(EntityTemplate cursortemplate)
        {
            // Created at an invalid position, and stays there until the first UpdateCursorPosition
            // moves it.
            var cursor = ctx.board.CreateEntity(cursortemplate, PlacementData.INVALID_POS_VECTOR);
            cursor.components.sprite.SetLayerOverride(AnimationLayer.MobileCursor);
            return cursor;
        }

        protected void DestroyEntityIfNotPlaced()
        {
            // if _cursor was set to null it means TryPaint succeeded; else it failed and we should clean up
            if (_cursor != null)
            {
                ctx.entityman.DestroyEntity(_cursor, false);
                _cursor = null;
            }
        }

        protected void TryPaint(bool dragging)
        {
            // Every check can only clear the flag, so all four must pass for a paint to happen.
            _successful = true;
            if (!_isDown) _successful = false;
            // A non-zero hotControl means an IMGUI control holds the pointer, and painting through
            // it is refused.
            if (GUIUtility.hotControl != 0) _successful = false;
            if (!CanPaint()) _successful = false;

            if (!CanPay()) _successful = false;

            if (_successful)
            {
                // The cursor colour is refreshed before PayAndPaint, so it reflects the state
                // before this paint.
                DoUpdateCursorVisuals();
                _successful = true;
                PayAndPaint();
                // The count rises after PayAndPaint, so code running during the first PayAndPaint
                // still sees zero.
                ++_paintcount;
            }
            else
            {
                OnFailedPaint(dragging);
            }
        }

        protected virtual void OnFailedPaint(bool dragging)
        {
        }

        protected bool UpdateCursorPosition(Vector2 scrpos)
        {
            // Returns false without moving when there is no cursor or the confirm box is showing;
            // it returns true after moving and raising the event.
            if (_cursor == null) return false;

            // Disable moving the cursor if the Place/Confirm box is showing
            if (ctx.hud.placeconfirm.showing) return false;

            WorldPos worldpos = serv.camera.ScreenToWorldPos(scrpos);

            // Offset the position to the upper lefthand corner of the template size
            worldpos.y -= Grid.CELLSIZE.y*(_cursor.config.placement.size.y - 1)/2;
            // Shifts the point back by half of the footprint beyond one cell. A footprint 3 cells
            // wide moves back one full cell width, and a 1-cell size is left unchanged.
            worldpos.x -= Grid.CELLSIZE.x*(_cursor.config.placement.size.x - 1)/2;

            // Converting to a cell and back snaps the sprite to a cell-aligned position, while
            // `_mousepos` keeps the unsnapped, offset point.
            GridPos gridpos = _grid.WorldPosToGridPos(worldpos);
            DoMoveCursor(_grid.GridPosToWorldPos(gridpos));
            _cursorpos = gridpos;
            _mousepos = worldpos;
            DoUpdateCursorVisuals();

            ctx.events.Send(GameEventType.PaintModeCursorMoved, _cursor.id, gridpos);
            return true;
        }

        protected virtual bool ShouldShowPositiveCursor()
        {
            // The cursor shows as positive only when both payment and placement would succeed.
            return CanPay() && CanPaint();
        }

        protected virtual void DoUpdateCursorVisuals()
        {
            var ok = ShouldShowPositiveCursor();
            _cursor.components.sprite.SetColor(GetCursorColor(ok));
        }

        protected virtual Color GetCursorColor(bool enabled)
        {
            return enabled ? Color.white : Color.red;
        }

        protected virtual void DoMoveCursor(WorldPos worldpos)
        {
            _cursor.components.sprite.MoveAnimation(worldpos);
        }


        #endregion

        #region Audio Methods

        protected void PlayPaintSound(bool success)
        {
            // A success with no earlier paints plays the start sound, a failure plays the end
            // sound, and any later success plays a random snap sound.
            var start = (success && (_paintcount == 0));
            var end = !success;
            serv.audio.PlayUISFX(GetPaintSound(start, end));
        }

        protected virtual UIEffectType GetPaintSound(bool start, bool end)
        {
            return start
                ? UIEffectType.ConstructionStart
                : end
                    ? UIEffectType.ConstructionEnd
                    : _rng.PickElement(UIEffects.CONSTRUCTION_SNAP);
        }

        #endregion

        #region ITilePainter

        public virtual EntityTemplate GetTemplate()
        {
            return _cursortemplate;
        }

        /// <summary>
        /// Hook called on deactivation with the last TryPaint outcome; the default does nothing.
        /// </summary>
        protected virtual void OnFinish(bool successful)
        {
        }

        #endregion
    }
}
