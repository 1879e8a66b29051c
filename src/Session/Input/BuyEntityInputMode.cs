/*
 * Placement mode for buying one entity of a template: the cursor follows the pointer, a release on
 * a valid and affordable spot asks for confirmation, and confirming pays the build cost, places
 * the entity (which then gets built) and returns to the default mode.
 */
using System;
using Assets.Code.Music;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.Util;
using MideTra.Utils;

namespace Game.Session.Input
{
    /// <summary>
    /// Fills in the checks and actions the paint base declares. CanPaint and CanPay test the spot
    /// and the budget, PayAndPaint asks for confirmation, and the confirm and cancel callbacks
    /// settle the purchase.
    /// </summary>
    public class BuyEntityInputMode : AbstractPaintInputMode
    {
        protected Action<bool> _finishCallback;

        public BuyEntityInputMode(string template, Action<bool> finishCallback = null)
        {
            // The template is looked up by name; placement checks, the confirm box size and the
            // info text all read it.
            _cursortemplate = ctx.entityman.FindTemplate(template);
            _finishCallback = finishCallback;
        }

        protected override void OnFinish(bool successful)
        {
            // The base finishes first, then the optional callback learns whether a purchase went
            // through.
            base.OnFinish(successful);
            if (_finishCallback != null)
                _finishCallback(successful);
        }

        // Moves the cursor to a spot the tutorial points at
        public void TutorialOffsetCursorPosition(WorldPos worldpos)
        {
            // Ignored while there is no cursor entity.
            if (_cursor == null)
                return;
            // The tutorial point is snapped to its cell for _cursorpos while _mousepos keeps the
            // raw point. The cursor is then drawn at that cell's world position, so it sits on the
            // grid.
            _cursorpos = _grid.WorldPosToGridPos(worldpos);
            _mousepos = worldpos;
            DoMoveCursor(_grid.GridPosToWorldPos(_cursorpos));
            DoUpdateCursorVisuals();
        }

        protected virtual Money GetCost()
        {
            // With no cursor, or a cursor without a unit component, the cost counts as zero.
            if (_cursor == null || _cursor.components.unit == null)
                return Money.zero;
            return _cursor.components.unit.GetBuildCost();
        }

        public override void GetInfoText(out string title, out string body, out bool delete)
        {
            delete = false;
            if (_cursor == null)
            {
                title = body = string.Empty;
                return;
            }
            // The name comes from the cursor unit's instance or category name, else the template's
            // localized name or category, else the raw template name.
            string name = _cursor.components.unit != null
                ? _cursor.components.unit.GetInstanceOrCategoryName()
                : (_cursortemplate.unit != null ? _cursortemplate.unit.GetLocalizedNameOrCategory() : _cursortemplate.template);
            title = Loc.Get("ui.mode.place", "name", name);
            body = Loc.Get("ui.mode.cost", "cost", Loc.Money(GetCost()));
        }

        protected override bool CanPay()
        {
            return ctx.sim.player.CanSpend(GetCost());
        }

        protected override bool CanPaint()
        {
            if (_cursor == null)
                return false;
            // The cheat setting skips the grid check entirely.
            if (serv.globals.settings.cheats.allowplacementanywhere)
                return true;
            GridCell.GridAddResult res =
                _grid.CanInsertIntoFootprint(_cursorpos, _cursortemplate, _cursortemplate.placement.reqs);
            // Only Success counts. Any other result is turned into an explanation by
            // OnFailedPaint.
            return res == GridCell.GridAddResult.Success;
        }

        // Asks before paying; the box sits over the cursor's footprint
        protected override void PayAndPaint()
        {
            GridPos size = _cursortemplate.placement.size;
            // The box is anchored at the horizontal middle of the footprint's bottom row. For
            // example, cursor (10,4) with size 3x2 gives (11.5,4) and height 2, so the box sits
            // two cells up.
            GridPosF center = new GridPosF(_cursorpos.x + size.x * 0.5f, _cursorpos.y);
            int height = size.y;
            ShowBoxConfirmCancel(GetCost(), center, height, CancelPayAndPaint, ConfirmPayAndPaint);
        }

        protected virtual void CancelPayAndPaint()
        {
            // Only marks the attempt as unsuccessful; the cursor entity is left as it is.
            _successful = false;
        }

        protected virtual void ConfirmPayAndPaint()
        {
            // Everything is checked again because the spot or the money may have changed while the
            // box was open.
            if (_cursor == null || !CanPaint() || !CanPay())
            {
                OnFailedPaint(false);
                return;
            }

            Money cost = GetCost();
            // The build cost is booked to the player, tagged with the build reason and the entity.
            ctx.sim.player.DoAdd(cost, Reason.BuildCost, _cursor);

            PlaceCursorEntity();
            // Held in a local because the sound, effect and event below still need the entity
            // after _cursor is cleared.
            Entity placed = _cursor;
            _cursor = null;         // placed: no longer ours to clean up

            PlayPaintSound(true);
            VfxUtil.MaybeSpawnBuildFx(placed.config, _cursorpos);
            ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, placed.id, _cursorpos);

            _successful = true;
            // The mode ends by being replaced with the default mode.
            DefaultInputMode.Start(false);
        }

        // Puts the cursor entity on the board at the cursor position and starts building it
        protected virtual void PlaceCursorEntity()
        {
            // The placing-time layer override and tint are removed before insertion, so the entity
            // draws normally on the board.
            _cursor.components.sprite.ClearLayerOverride();
            _cursor.components.sprite.ClearColor();
            _cursor.components.placement.Insert(_cursorpos);
            _cursor.components.placement.StartBuilding(false);
        }

        protected override void OnFailedPaint(bool dragging)
        {
            PlayPaintSound(false);
            var sb = StringBuilderPool.Instance.Allocate();
            // Lists the missing money first, then the grid's reasons why the spot fails.
            if (!CanPay())
            {
                sb.AppendLine(Loc.Get("ui.mohint.cost"));
                sb.AppendLine(Loc.Get("ui.iconline", "text", Loc.Money(GetCost()), "icon", Loc.Get("ui.icon.cross")));
            }
            if (_cursor != null)
            {
                var addresult = _grid.CanInsertIntoFootprint(_cursorpos, _cursortemplate, _cursortemplate.placement.reqs);
                GridUtil.HandleFailureModes(addresult, sb, _cursor, _cursorpos);
            }
            // Produces the text and returns the builder to its pool.
            var expl = StringBuilderPool.Instance.ProduceValueAndFree(sb);
            // A box shows only when there is something to say and a cursor to anchor it over;
            // closing it calls OnCancel.
            if (expl.Length > 0 && _cursor != null)
                ShowBoxWithMessage(expl, OnCancel, _cursor);
        }
    }
}
