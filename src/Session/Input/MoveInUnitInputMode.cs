/*
 * Placement mode that moves in an existing unit. It is a buy-entity placement whose cursor is
 * filled from the unit's instance data, so the placed entity carries that unit's details. When the
 * cursor entity is placed, the unit saves its stats for the move-in.
 */
using System;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Board;
using Game.Session.Entities.Components;
using Game.Session.Entities.Data;
using Game.Session.Sim;

namespace Game.Session.Input
{
	public class MoveInUnitInputMode : BuyEntityInputMode
	{
		protected UnitInstanceData unitdata;
		
		public MoveInUnitInputMode(UnitInstanceData unit, Action<bool> finishCallback=null)
			: base(unit.template, finishCallback)
		{
			unitdata = unit;
		}

		protected override void CreateCursor()
		{
			base.CreateCursor();
			// The cursor exists only after base.CreateCursor, so it is filled from the unit data
			// after that call.
			_cursor.components.unit.PopulateFromRecipe(unitdata);
		}

		protected override void PlaceCursorEntity()
		{
			base.PlaceCursorEntity();
			// If there is no unit component, the stats save is skipped and a warning is logged.
			if(_cursor.components.unit != null)
			{ _cursor.components.unit.SaveStatsOnMoveIn(); }
			else
			{ Logger.Warning("Can't move in entity without unit definition: " + _cursor.GetUniqueName()); }
		}

		public override void GetInfoText(out string title, out string body, out bool delete)
		{
			var unitname = _cursor.components.unit.GetInstanceOrCategoryName();
			var cost = _cursor.components.unit.GetBuildCost();
			title = Loc.Get("ui.mode.movein", "name", unitname);
			body = Loc.Get("ui.mode.cost", "cost", Loc.Money(cost));
			delete = false;
		}
	}
}
