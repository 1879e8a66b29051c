/*
 * Lays one utility pipe type, given by a RangeType, using the pipe cursor and that type's pipe
 * definition. While the mode is active, the infrastructure display is overridden to show this pipe
 * type and is cleared on deactivation. Each cell is judged by CanPlacePipeDisconnected: any result
 * other than FailInvalidPosition counts as paintable, but only OkEmptyCell is charged and receives
 * a pipe. Markers are tinted with the utility's colour, and sounds are chosen per utility type.
 */
using System.Collections.Generic;
using Assets.Code.Music;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Sim;
using Game.Util;
using MideTra.Math;
using UnityEngine;

namespace Game.Session.Input
{
    public class AddPipeInputMode : AbstractMaskingInputMode
    {
        /// <summary>
        /// Maps six utility types to warning keys; a type missing from the table makes the indexer
        /// lookup below throw.
        /// </summary>
        private static readonly Dictionary<RangeType, string> UTIL_WARNING_LOC_KEYS = new Dictionary<RangeType, string>(new RangeTypeComparer())
        {
            {RangeType.UtilGas, "ui.utilgas.pipewarning"},
            {RangeType.UtilCable, "ui.utilcable.pipewarning"},
            {RangeType.UtilPhone, "ui.utilphone.pipewarning"},
            {RangeType.UtilPower, "ui.utilpower.pipewarning"},
            {RangeType.UtilWater, "ui.utilwater.pipewarning"},
            {RangeType.UtilHVAC, "ui.utilhvac.pipewarning"},
        };

        protected InfraPipeDefinition _def;

        public AddPipeInputMode(RangeType type)
        {
            _cursortemplate = ctx.entityman.FindTemplate("pipe-cursor");
            _def = serv.globals.settings.infra.FindPipeDef(type);
        }

        public override void GetInfoText(out string title, out string body, out bool delete)
        {
            Money cost = GetTotalMaskedCost();
            var defname = InfrastructureManager.UTIL_LOC_STRINGS_PIPES.FindOrNull(_def.type);
            // The title is left empty when the pipe type has no localized name.
            title = defname != null ? Loc.Get("ui.mode.place", "name", Loc.Get(defname)) : string.Empty;
            body = Loc.Get("ui.mode.cost", "cost", Loc.Money(cost));
            delete = false;
        }

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            // The override is keyed by this instance, and the same key clears it on deactivation.
            ctx.sim.infra.display.SetPipeOverride(this, _def.type);
        }

        public override void OnHandlerDeactivated()
        {
            ctx.sim.infra.display.ClearPipeOverride(this);
            base.OnHandlerDeactivated();
        }

        /// <summary>
        /// Reports Invalid when no pipe definition was found.
        /// </summary>
        public RangeType type { get { return _def == null ? RangeType.Invalid : _def.type; } }

        #region MaskingInputMode

        protected override Money GetCostAt(GridPos gridpos)
        {
            InfrastructureManager.PipeResult result = ctx.sim.infra.CanPlacePipeDisconnected(_def.type, gridpos);
            // Only cells that would take a new pipe cost the definition's build cost there; every
            // other result costs 0, so the masked total counts new pipe only.
            return result == InfrastructureManager.PipeResult.OkEmptyCell ? (Money)_def.buildcost.Evaluate(gridpos, _cursortemplate) : (Money)0;
        }

        protected override bool CanPaintAt(GridPos gridpos)
        {
            InfrastructureManager.PipeResult result = ctx.sim.infra.CanPlacePipeDisconnected(_def.type, gridpos);
            // Cells that already pass other checks are accepted here, so they do not block the
            // stroke.
            return result != InfrastructureManager.PipeResult.FailInvalidPosition;
        }

        protected override void PaintTileAt(GridPos gridpos)
        {
            InfrastructureManager mgr = ctx.sim.infra;
            InfrastructureManager.PipeResult result = mgr.CanPlacePipeDisconnected(_def.type, gridpos);

            // Placement is re-checked at paint time, and only empty cells get a pipe; other
            // accepted cells are left unchanged.
            if (result == InfrastructureManager.PipeResult.OkEmptyCell)
            {
                ctx.sim.infra.DoPlacePipe(_def.type, gridpos);
            }
        }

        protected override string GetFailedPaintExplanation()
        {
            if (!CanPay())
            {
                Money cost = GetTotalMaskedCost();
                return Loc.Get("ui.mohint.cost") + "\n" + Loc.Get("ui.iconcostline", "text", cost, "icon", Loc.Get("ui.icon.cross"));
            }

            string locId = UTIL_WARNING_LOC_KEYS[_def.type];
            return Loc.Get(locId);
        }

        protected override Color GetMarkerColor(bool enabled)
        {
            return enabled ? InfrastructureManager.UTIL_COLORS[_def.type] : Color.red;
        }

        protected override UIEffectType GetPaintSound(bool start, bool end)
        {
            // Each type has its own start, end and random snap sounds; any other type falls back
            // to the gas sounds.
            switch (_def.type)
            {
                case RangeType.UtilPower:
                    return start
                        ? UIEffectType.AddPowerStart
                        : end
                            ? UIEffectType.AddPowerEnd
                            : _rng.PickElement(UIEffects.ADDPOWER_SNAP);
                case RangeType.UtilPhone:
                    return start
                        ? UIEffectType.AddPhoneStart
                        : end
                            ? UIEffectType.AddPhoneEnd
                            : _rng.PickElement(UIEffects.ADDPHONE_SNAP);
                case RangeType.UtilCable:
                    return start
                        ? UIEffectType.AddCableStart
                        : end
                            ? UIEffectType.AddCableEnd
                            : _rng.PickElement(UIEffects.ADDCABLE_SNAP);
                case RangeType.UtilGas:
                    return start
                        ? UIEffectType.AddGasStart
                        : end
                            ? UIEffectType.AddGasEnd
                            : _rng.PickElement(UIEffects.ADDGAS_SNAP);
                case RangeType.UtilWater:
                    return start
                        ? UIEffectType.AddWaterStart
                        : end
                            ? UIEffectType.AddWaterEnd
                            : _rng.PickElement(UIEffects.ADDWATER_SNAP);
                case RangeType.UtilHVAC:
                    return start
                        ? UIEffectType.AddHVACStart
                        : end
                            ? UIEffectType.AddHVACEnd
                            : _rng.PickElement(UIEffects.ADDHVAC_SNAP);
                default:
                    return start
                        ? UIEffectType.AddGasStart
                        : end
                            ? UIEffectType.AddGasEnd
                            : _rng.PickElement(UIEffects.ADDGAS_SNAP);
            }
        }

        #endregion
    }
}
