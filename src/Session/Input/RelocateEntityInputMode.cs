/*
 * Mode for relocating an already placed entity. The cursor uses the entity's own config, and the
 * entity itself is tracked by id and looked up again each time it is needed. For templates marked
 * singletondisable, the original entity is disabled while the mode is active and enabled again on
 * deactivation. A valid placement opens a confirmation box showing the cash and favor cost.
 * Confirming applies both costs, clears the grime, moves the entity, spawns build effects and
 * returns to the default mode. Cancelling goes through OnCancel.
 */
using Assets.Code.Music;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Board;
using Game.Session.Sim;
using MideTra.Utils;

namespace Game.Session.Input
{
	public class RelocateEntityInputMode : AbstractPaintInputMode
	{
		/// <summary>
		/// Only the id is held. Each use calls Find again, and GetInfoText and PayAndPaint handle a
		/// null result.
		/// </summary>
		protected int _eid;
		protected System.Action<bool> _finishCallback;

		public RelocateEntityInputMode(Entity entity, System.Action<bool> finishCallback=null)
		{
			_eid = entity.id;
			_cursortemplate = entity.config;
			_finishCallback = finishCallback;
		}

		public override void OnHandlerActivated()
		{
			base.OnHandlerActivated();
			// If we are moving a plot, disable that plot's entity
			if(_cursortemplate.unit.relocation.singletondisable)
			{
				Entity entity = ctx.entityman.Find(_eid);
				entity.enabled = false;
			}
		}

		public override void OnHandlerDeactivated()
		{
			// The entity is enabled again before the base class deactivates the mode.
			if(_cursortemplate.unit.relocation.singletondisable)
			{
				// Get a handle to the plot entity again
				Entity entity = ctx.entityman.Find(_eid);

				entity.enabled = true;
			}

			base.OnHandlerDeactivated();
		}

		protected override void OnFinish(bool successful)
		{
			base.OnFinish(successful);
			// The optional caller callback runs after the base OnFinish, with the same success
			// flag.
			if(_finishCallback != null)
				_finishCallback(successful);
		}

		protected override bool CanPaint()
		{
			// The placement-anywhere cheat skips the footprint check entirely.
			if(serv.globals.settings.cheats.allowplacementanywhere)
				return true;

			GridCell.GridAddResult res =
				_grid.CanInsertIntoFootprint(_cursorpos, _cursor.config, _cursor.config.placement.reqs);
			return res == GridCell.GridAddResult.Success;
		}

		public override void GetInfoText(out string title, out string body, out bool delete)
		{
			Entity entity = ctx.entityman.Find(_eid);

			delete = false;
			if(entity == null)
			{
				title = body = string.Empty;
				return;
			}

			var favorcost = GetFavorsCost();
			// A favor cost of 0 picks the cash-only string. A cost of 2 picks the string for both,
			// with num set to 2.
			var langkey = (favorcost == 0) ? "ui.mode.reloc.cash" : "ui.mode.reloc.both";

			title = Loc.Get("ui.mode.reloc", "name", entity.components.unit.GetInstanceOrCategoryName());
			body = Loc.Get(langkey, "cost", Loc.Money(GetCashCost()), "num", favorcost);
		}

		Money GetCashCost()
		{ return _cursor.config.unit.relocation.GetCashCost(_cursor); }

		int GetFavorsCost()
		{ return _cursor.config.unit.relocation.GetFavorsCost(_cursor); }

		protected override bool CanPay()
		{ return RelocationConfig.CanBuy(_cursor); }

		protected override void PayAndPaint()
		{
			Entity entity = ctx.entityman.Find(_eid);
			if(entity == null)
			{
				CancelPayAndPaint();
				return;
			}

			var cost = Loc.Money(GetCashCost());
			var favorsneeded = GetFavorsCost();
			GridPosF botCenter = _cursor.components.placement.GetFootprintCenter(true);
			int height = _cursortemplate.placement.size.y;
			var msg = Loc.Get((favorsneeded == 0) ? "ui.mode.reloc.cash" : "ui.mode.reloc.both", "cost", cost, "num", favorsneeded);

			// The box is anchored at the bottom centre of the cursor footprint, using the
			// template's height. Cancel routes to OnCancel and confirm routes to
			// ConfirmPayAndPaint.
			ShowBoxConfirmCancel(msg, botCenter, height, CancelPayAndPaint, ConfirmPayAndPaint);
		}

		void CancelPayAndPaint()
		{ OnCancel(); }

		void ConfirmPayAndPaint()
		{
			Entity entity = ctx.entityman.Find(_eid);

			// Favors and cash are both applied through the player before the entity is moved.
			ctx.sim.player.IncrementTokens(TokenType.Favors, GetFavorsCost());

			ctx.sim.player.DoAdd(GetCashCost(), Reason.OtherOneTimeExpense, _cursor);

			// The entity is enabled here because the move happens before the mode is deactivated.
			if(_cursortemplate.unit.relocation.singletondisable)
			{ entity.enabled = true; }

			// Reset the cleanliness
			entity.components.unit.SetGrime(0);

			// The original entity moves to the cursor position; the cursor itself is not placed.
			entity.components.placement.Relocate(_cursorpos);

			PlayPaintSound(true);

			// Build FX
			global::Game.Session.Entities.Components.VfxUtil.MaybeSpawnBuildFx(_cursor.config, _cursorpos);

			DefaultInputMode.Start(false);
		}

		protected override UIEffectType GetPaintSound(bool start, bool end)
		{
			// The end of a gesture plays the confirm sound. Otherwise a zero cash cost plays the
			// free sound, and any other cost plays the connect sound.
			if(end) { return UIEffectType.ConstructionEnd; }

			if(GetCashCost() == 0) { return UIEffectType.ConstructionStart; }

			return UIEffectType.Purchase;
		}

		protected override void OnFailedPaint(bool dragging)
		{
			var sb = StringBuilderPool.Instance.Allocate();
			PlayPaintSound(false);

			// The cost line is added only when the player can't pay. Footprint failure reasons are
			// always appended after it. The box appears only if some text was collected, and
			// closing it cancels the mode.
			if(!CanPay()) 
			{
				var favorcost = GetFavorsCost();
				var langkey = (favorcost == 0) ? "ui.mode.reloc.cash" : "ui.mode.reloc.both";
				
				var cost = Loc.Money(GetCashCost());
				var fav = favorcost;
				var moneyex = Loc.Get(langkey, "cost", cost, "num", fav);

				sb.AppendLine(Loc.Get("ui.mohint.cost"));
				sb.AppendLine(Loc.Get("ui.iconline", "text", moneyex, "icon", Loc.Get("ui.icon.cross")));
			}
			
			var addresult = _grid.CanInsertIntoFootprint(_cursorpos, _cursor.config, _cursor.config.placement.reqs);
			GridUtil.HandleFailureModes(addresult, sb, _cursor, _cursorpos);

			var expl = StringBuilderPool.Instance.ProduceValueAndFree(sb);
			if(expl.Length > 0)
			{ ShowBoxWithMessage(expl, OnCancel, _cursor); }
		}
	}
}
