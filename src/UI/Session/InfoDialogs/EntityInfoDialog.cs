/*
 * Serves as the base for info panels tied to a single entity. It stores only the entity id and
 * looks the entity up through the entity manager each time it is needed. While shown, it
 * subscribes to clock ticks and refreshes its contents whenever the whole-number part of the clock
 * changes; hiding removes that subscription. It offers evict, relocate and report handlers for
 * subclasses to wire, and a cancel that deselects everything and hides on the next frame. The
 * tweening subclass slides the panel in on show and out on hide, hides at once during shutdown,
 * and skips refreshes while moving.
 */
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Systems.Requirements;
using Game.UI.Popups;
using Game.UI.Session.Ada;
using Game.Util;
using MideTra;
using MideTra.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session.InfoDialogs
{
    public abstract class EntityInfoDialog : BaseDialog, ICancelableHudDialog
    {
        /// <summary>
        /// Id of the shown entity; 0 means none, and GetEntity then returns null without a lookup.
        /// </summary>
        protected int _eid;
        protected abstract void RefreshContents();

        protected bool _updateEverySecond = true;

        public EntityInfoDialog(bool updateEverySecond, bool silent = false) : base(silent)
        {
            _updateEverySecond = updateEverySecond;
        }

        public void Show(Entity e)
        {
            // The id is set before Show, so the refresh in OnShow already sees the new entity.
            SetEntity(e);
            Show();
            // Refreshes again only once the game object exists.
            if (_go != null)
            {
                RefreshContents();
            }
        }

        public override void OnShow()
        {
            base.OnShow();

            Game.ctx.clock.onClockTick.Add(OnClockTick);
            RefreshContents();
        }

        public override void OnHide()
        {
            // Removing the tick handler here pairs with the Add in OnShow, so a hidden dialog
            // stops refreshing.
            Game.ctx.clock.onClockTick.Remove(OnClockTick);

            base.OnHide();
        }

        protected virtual void OnClockTick(float before, float after)
        {
            // Refreshes only when the integer part changes, e.g. 3.9 to 4.1 refreshes, while 4.1
            // to 4.6 does not.
            if (_updateEverySecond && showing && (int)before != (int)after)
            {
                RefreshContents();
            }
        }

        protected void SetEntity(Entity e)
        {
            _eid = (e != null) ? e.id : 0;
        }

        protected Entity GetEntity()
        {
            return (_eid != 0) ? Game.ctx.entityman.Find(_eid) : null;
        }

        public int GetEid()
        {
            return _eid;
        }

        protected string MakeMultilineString(IEnumerable<string> lines)
        {
            // Every line, including the last, is followed by a newline; null lines become empty
            // lines.
            StringBuilder mb = StringBuilderPool.Instance.Allocate();

            foreach (string line in lines)
            {
                mb.Append(line ?? string.Empty);
                mb.Append("\n");
            }

            return StringBuilderPool.Instance.ProduceValueAndFree(mb);
        }

        protected void OnEvictButton()
        {
            Entity hasStateEntity = GetEntity();

            if (hasStateEntity == null || hasStateEntity.components.placement == null)
            {
                // Uses ?. because the entity itself may be missing, not just its placement
                // component.
                Logger.Warning("Missing entity or placement component during eviction: " + hasStateEntity?.GetUniqueName());
                return;
            }

            hasStateEntity.components.placement.DeleteEntity(false);
        }

        protected void OnRelocateButton()
        {
            Entity entity = GetEntity();
            if (entity == null)
            {
                return;
            }
            // Relocation starts only when the cost can be paid and requirements pass; otherwise a
            // popup shows the cost and the reasons.
            bool relocationEnable = RelocationConfig.CanBuyAndReqsPass(entity);
            string relocationString = ProduceRelocationString(entity);

            if (relocationEnable)
            {
                Game.serv.input.Replace(new global::Game.Session.Input.RelocateEntityInputMode(entity));
            }
            else
            {
                OkPopup.Show(relocationString);
            }
        }

        protected void OnAdaButton()
        {
            Entity entity = GetEntity();

            // Entities whose config has a closet open the utilities report; all others open the
            // budget overview.
            if (entity.config.closet != null)
            {
                AdaReport.Show(AdaReport.Type.Utilities);
            }
            else
            {
                AdaReport.Show(AdaReport.Type.BudgetOverview);
            }
        }

        private static string ProduceRelocationString(Entity e)
        {
            StringBuilder sb = StringBuilderPool.Instance.Allocate();

            bool relocationPossible = e.config.unit.IsRelocationPossible;

            // When relocation is impossible for the unit type, only the failure text is produced.
            if (!relocationPossible)
            {
                sb.Append(Loc.Get("ui.unitinfo.reloc.fail"));
            }
            else
            {
                RelocationConfig relocationConfig = e.config.unit.relocation;
                GameStateRequirements relocationEconomyUnlockReqs = Game.serv.globals.settings.economy.relocation.reqs;

                Money money = relocationConfig.GetCashCost(e);
                int favors = relocationConfig.GetFavorsCost(e);
                bool canBuyRelocation = RelocationConfig.CanBuy(e);
                bool relocationEnable = RelocationConfig.CanBuyAndReqsPass(e);

                sb.AppendLine(Loc.Get(relocationEnable ? "ui.unitinfo.reloc.desc" : "ui.unitinfo.reloc.locked"));
                sb.AppendLine();

                // With zero favors, the cash-only text is used; otherwise the text shows both,
                // e.g. 2 favors plus the cash amount.
                string sampleText = Loc.Get(favors == 0 ? "ui.mode.reloc.cash" : "ui.mode.reloc.both", "cost", Loc.Money(money), "num", favors);
                // The icon reflects only whether the cost can be paid, separately from whether
                // requirements pass.
                sb.AppendLine(FeedbackUtil.MakeIconFeedbackString(canBuyRelocation, sampleText));

                // Requirement feedback appears only when relocation is locked: first the
                // economy-wide unlock requirements, then those of this unit.
                if (!relocationEnable)
                {
                    FeedbackUtil.AppendRequirementsFeedback(sb, relocationEconomyUnlockReqs, true, e);
                    FeedbackUtil.AppendRequirementsFeedback(sb, relocationConfig.reqs, false, e);
                }
            }

            return StringBuilderPool.Instance.ProduceValueAndFree(sb);
        }

        public bool CanCancel()
        {
            return true;
        }

        public virtual void OnCancel()
        {
            // Deselection always happens; hiding is deferred to the next frame and happens only if
            // the dialog is showing.
            Game.ctx.board.DoDeselectAll();

            if (showing)
            {
                Game.serv.sequencer.CallNextFrame(
                    () =>
                    {
                        Hide();
                    }
                );
            }
        }
    }

    public abstract class TweeningEntityInfoDialog : EntityInfoDialog
    {
        public abstract MoveDirection TweenDirection { get; }
        public TweeningEntityInfoDialog(bool updateEverySecond, bool silent = false) : base(updateEverySecond, silent)
        {

        }

        public override void OnShow()
        {
            base.OnShow();
            UIUtil.MoveAndTweenBack(_go, TweenDirection);
        }

        public override void OnHide()
        {
            // During shutdown the panel hides at once; otherwise base OnHide, including the clock
            // unsubscribe, runs only when the tween-away finishes.
            if (_shuttingDown)
            {
                base.OnHide();
            }
            else
            {
                UIUtil.TweenAway(_go, TweenDirection, () => base.OnHide());
            }
        }

        protected override void OnClockTick(float before, float after)
        {
            // Ticks arriving mid-tween are dropped, so the contents do not refresh while the panel
            // slides.
            if (!UIUtil.IsTweening(_go))
            {
                base.OnClockTick(before, after);
            }
        }
    }
}
