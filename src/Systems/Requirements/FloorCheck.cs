/*
 * Static grid checks shared by placement rules: whether an offset cell is supporting, whether side
 * neighbours allow adjacency, a combined skybridge placement test, and whether normal floor lies
 * in the row below within a horizontal range. Here NeighborsOkay fails a missing neighbour cell.
 */
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;

namespace Game.Systems.Requirements
{

	internal static class FloorCheck
	{

		public static bool HasFloor( GridCell cell, int dx, int dy )
		{
			GridCell neighbor = Game.ctx.board.grid.FindGridCell(cell.pos.Add(dx, dy));
			if (neighbor == null)
				return false;
			return neighbor.supporting;
		}

		public static bool NeighborsOkay( GridCell cell, int dx )
		{
			GridCell neighbor = Game.ctx.board.grid.FindGridCell(cell.pos.Add(dx, 0));
			if (neighbor == null)
				return false;
			return !neighbor.hasUnit || Game.ctx.entityman.Find( neighbor.unitId ).config.placement.neighborsokay;
		}
		/// <summary>
		/// A skybridge cell must be inside the lot, above row 0 and empty, with no supporting cell
		/// directly above or below.
		/// </summary>
		public static bool ValidateSkybridgePlacement( GridCell cell ) 
		{
			bool foo = 
				Game.ctx.scenario.board.lot.IsInsideBoundaries( cell.pos ) && cell.pos.y > 0 && 
				!cell.hasFloor && !cell.hasUnit && 
				!HasFloor( cell, 0, -1 ) && !HasFloor( cell, 0, 1 ) && 
				NeighborsOkay( cell, -1 ) && NeighborsOkay( cell, 1 );
			return foo;

		}

		public static bool FloorBelowWithinRange( GridCell cell, int range )
		{
			// Scans x offsets from -range to range in row y-1, so range 1 checks three cells and a
			// negative range checks none.
			for (int x = -range; x <= range; ++x)
			{
				GridCell below = Game.ctx.board.grid.FindGridCellOrNull(cell.pos.Add(x, -1));
				if (below == null)
					continue;
				if (below.hasFloorNormal)
					return true;
			}
			return false;
		}
	}
}
