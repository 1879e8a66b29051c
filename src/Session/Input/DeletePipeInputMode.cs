/*
 * Bulldozer for one kind of utility line. The constructor resolves the pipe definition for the
 * given range type. While the mode is active, the infra display is told to override pipes to that
 * type, keyed by this instance, and deactivation removes that same override. Each painted cell is
 * checked with CanRemovePipe, with the flag set to true when deciding whether it can be painted
 * and to false just before DoRemovePipe runs. Removal costs defaultcost per cell, and the same
 * value is shown in the info text.
 */
using Assets.Code.Music;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Sim;
using Game.Util;
using MideTra.Utils;
using MideTra.Math;
using UnityEngine;

namespace Game.Session.Input
{
	public class DeletePipeInputMode : AbstractMaskingInputMode
	{
		//storage
		private InfraPipeDefinition _def;
		/// <summary>
		/// Both the cost shown in the info body and GetCostAt read this field, so the two always
		/// match. It is 0.
		/// </summary>
		private Money defaultcost = 0;

		//ctor
		public DeletePipeInputMode(RangeType type)
		{
			_cursortemplate = ctx.entityman.FindTemplate("pipe-cursor");
			_def = serv.globals.settings.infra.FindPipeDef(type);
		}

		//methods
		public override void GetInfoText(out string title, out string body, out bool delete)
		{
			// If the pipe type has no localization key, the title and body are left empty instead
			// of being built.
			string infratype = DictionaryUtil.FindOrNull(InfrastructureManager.UTIL_LOC_STRINGS_PIPES, _def.type);
			if(infratype != null)
			{
				title = Loc.Get("ui.mode.delete", "name", Loc.Get(infratype));
				body = Loc.Get("ui.mode.cost", "cost", Loc.Money(defaultcost));
			}
			else
			{
				title = string.Empty;
				body = string.Empty;

			}
			
			delete = true;
		}

		public override void OnHandlerActivated()
		{
			//tiletracker/hoveredge: Turning mode on and off
			base.OnHandlerActivated();
			// The override is keyed by this instance, so ClearPipeOverride in deactivation removes
			// exactly this one.
			ctx.sim.infra.display.SetPipeOverride(this, _def.type);
		}

		public override void OnHandlerDeactivated()
		{
			//tiletracker/hoveredge: Turning mode on and off
			base.OnHandlerDeactivated();
			ctx.sim.infra.display.ClearPipeOverride(this);
		}

		protected override Color GetMarkerColor(bool enabled)
		{ return enabled ? Color.white : Color.gray; }

		protected override string GetMarkerAnimation(bool valid)
		{ return "delete"; }

		protected override UIEffectType GetPaintSound(bool start, bool end)
		{ return (start ? UIEffectType.BulldozerStart : end ? UIEffectType.BulldozerEnd : _rng.PickElement(UIEffects.BULLDOZER_SNAP)); }

		protected override Money GetCostAt(GridPos gridpos)
		{ return defaultcost; }

		protected override bool CanPaintAt(GridPos gridpos)
		{ return ctx.sim.infra.CanRemovePipe(_def.type, gridpos, true); }

		protected override void PaintTileAt(GridPos gridpos)
		{
			// CanRemovePipe is checked again, this time with the flag false, before the pipe is
			// removed.
			if(ctx.sim.infra.CanRemovePipe(_def.type, gridpos, false))
				ctx.sim.infra.DoRemovePipe(_def.type, gridpos);
		}

		/// <summary>
		/// Returning null means no failure explanation is offered.
		/// </summary>
		protected override string GetFailedPaintExplanation()
		{ return null; }
	}
}
