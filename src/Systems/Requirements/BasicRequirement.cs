/*
 * Placement rules that each answer CanPlace for one candidate cell, given the template being
 * placed and its root position, and return a localized Explain message for when the rule fails.
 * Most rules read shared game state through Game.ctx: the board grid, the entity manager, the
 * scenario lot and the board's floor-space tracker. Several rules compare the cell's own position
 * with the root, and the two differ only when a rule is checked for footprint cells other than the
 * root. MinFloorRequirement also keeps its last result in a protected field that only CanPlace
 * writes.
 */
using Game.Session.Entities.Config;
using System;
using Game.Systems.Values;
using Game.Systems;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Board;
using UnityEngine;
using Game.Services;
using System.Collections.Generic;

namespace Game.Systems.Requirements
{

	public class SolidWallRequirement : IPlacementRequirement
	{
		// Tile must have a solid wall, skybridges do not count
		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// Without a wall there is no wallId to look up, so the cell fails at once.
			if (!cell.hasWall)
				return false;
			
			Session.Entities.Entity wall = Game.ctx.entityman.Find(cell.wallId);
			// The wallpaper id lives in the wall entity's floor data, so a wall entity without
			// floor data fails.
			if (wall.data.floor == null)
				return false;
			string wallpaperid = wall.data.floor.wallpaperid;
			var wp = FloorUtil.FindWallpaperConfig(wallpaperid);
			// Three conditions must all hold: the wallpaper config is found, it is marked solid,
			// and the cell itself is not a skybridge floor. So a solid wallpaper on a skybridge
			// cell still fails.
			return wp != null && wp.solid && cell.floorType != FloorType.Skybridge;
		}

		public RequirementExplanation Explain() { return Loc.Get("reqs.emptywalls"); }
	}

	public class EmptyOutsideSpaceRequirement : IPlacementRequirement
	{
		// Tile must not have floor or entity
		public bool CanPlace( EntityTemplate template, GridCell cell, GridPos root )
		{
			// The root cell must sit on row 0, while other footprint cells may be at any row as
			// long as they have no floor and no unit.
			if (root.Equals(cell.pos) && cell.pos.y != 0)
				return false;
			return !cell.hasFloor && !cell.hasUnit;
		}

		public RequirementExplanation Explain() { return Loc.Get("reqs.emptyspace"); }
	}

	public class MinFloorRequirement : IPlacementRequirement
	{
		/// <summary>
		/// Lowest row the root may occupy; with the default 1, a root on row 0 or on any negative
		/// row fails.
		/// </summary>
		public int minfloor = 1;

		protected bool abovemin = false;

		public virtual bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// Stored as well as returned, so abovemin always reflects the most recent CanPlace
			// call.
			abovemin = root.y >= minfloor;
			return abovemin;
		}

		public virtual RequirementExplanation Explain() { return Loc.Get("reqs.floor.min", "num", minfloor); }
	}

	public class TopFloorRequirement : IPlacementRequirement
	{
		// Tile must have nothing or an endcap above
		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			GridPos abovepos = cell.pos.Add( 0, 1 );
			GridCell abovecell = Game.ctx.board.grid.FindGridCellOrNull( abovepos );
			// A null cell above, such as one past the top of the grid, counts as open sky, so that
			// cell passes.
			return abovecell == null || abovecell.hasEndcapAny;
		}

		public RequirementExplanation Explain() { return Loc.Get("reqs.topfloor"); }
	}

	public class LotBoundariesRequirement : IPlacementRequirement
	{

		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// Templates one column wide check only the root position, whatever their height; wider
			// templates test every footprint position against the lot's IsInsideBoundaries.
			if (template.placement.size.x == 1)
				return Game.ctx.scenario.board.lot.IsInsideBoundaries( root );
			else
				return template.placement.EveryFootprintPosition(Game.ctx.board.grid, root, Game.ctx.scenario.board.lot.IsInsideBoundaries, true);
			
		}

		public RequirementExplanation Explain() { return Loc.Get("reqs.lotboundaries"); }
	}

	public class FloorSpaceCapRequirement : IPlacementRequirement
	{

		public bool CanPlace( EntityTemplate template, GridCell cell, GridPos root )
		{
			// Depends only on the lot-wide floor space total, not on the cell, root or template.
			return Game.ctx.board.space.IsFloorSpaceUnderCap;
		}

		public RequirementExplanation Explain() { return Loc.Get( "ui.floorspacecap", "area", Loc.Area( Game.ctx.board.space.lotFloorSpaceCapCurrent ) ); }
	}

	public class EntitySameFloorCountRequirement : IPlacementRequirement
	{
		/// <summary>
		/// Template id being counted; it is compared with each entity's config.template and is
		/// separate from the template passed to CanPlace.
		/// </summary>
		public string template;
		public int count;
		public bool onlyenabled;

		/// <summary>
		/// Fills the shared static list with matching entities on the given row and returns how
		/// many there were. The list is cleared before and after, so it holds entities only during
		/// this call.
		/// </summary>
		protected int CountCurrent(int floor)
		{
			tmp_list.Clear();
			Game.ctx.board.grid.CollectFloorEntities(floor, Filter, tmp_list);
			int size = tmp_list.Count;
			tmp_list.Clear();
			return size;
		}

		private bool Filter(Session.Entities.Entity e)
		{
			if (e.config.template != template)
				return false;
			else
				return onlyenabled ? e.enabled : true;
		}

		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// Passes when the root's row already holds at least count matches; e.g. count 2 passes
			// with two matches on that row and fails with one.
			return CountCurrent(root.y) >= count;
		}

		public RequirementExplanation Explain()
		{
			EntityTemplate t = Game.ctx.entityman.FindTemplate(template);
			string name = t.unit.GetLocalizedCategoryOrName();
			return Loc.GetPluralized("reqs.countonfloor.atleast", count, "name", name, "num", count);
		}

		/// <summary>
		/// A single list shared by every instance, so a count check does not allocate.
		/// </summary>
		private static List<Session.Entities.Entity> tmp_list = new List<Entity>(64);
	}

	public class NoNeighborRequirement : IPlacementRequirement
	{
		// Tile must have an empty left or right neighbor
		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// The left neighbour is taken from the root cell. The right neighbour is the first
			// cell past the footprint, at root.x + size.x; e.g. root x 4 and width 3 check x 3 and
			// x 7. Either side being free of floor and unit is enough.
			GridCell leftneighbor = Game.ctx.board.grid.FindGridCell( root ).GetLeftNeighbor();
			if ( !leftneighbor.hasFloor && !leftneighbor.hasUnit ) return true; // Yay valid
			GridCell rightneighbor = Game.ctx.board.grid.FindGridCell( root.Add( template.placement.size.x, 0 ) );
			if ( !rightneighbor.hasFloor && !rightneighbor.hasUnit ) return true;
			return false; // Nay bad :(
		}

		public RequirementExplanation Explain() { return Loc.Get("reqs.noneighbors"); }
	}

	public class AnchoredSide : IPlacementRequirement
	{
		/// <summary>
		/// Extent of the rectangle whose cells must have floor; start is its offset from the unit
		/// root.
		/// </summary>
		public GridPos size;
		public GridPos start;

		// Tile must be in the footprint of the item outside and have a floor or it must not match inside, not have a floor
		public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root)
		{
			// Cells inside the anchored rectangle need floor, and every other footprint cell must
			// have none.
			if (IsInside(root, cell.pos))
				return cell.hasFloor;
			else
				return !cell.hasFloor;
		}

		private bool IsInside( GridPos unitroot, GridPos pos )
		{
			GridPos min = unitroot.Add( start );
			GridPos max = min.Add( size );
			// Half-open bounds: with root (10,2), start (0,0) and size (1,1), min is (10,2) and
			// max is (11,3), so only (10,2) is inside.
			return pos.x >= min.x && pos.y >= min.y && pos.x < max.x && pos.y < max.y;

		}

		/// <summary>
		/// Which side the message names depends only on whether start.x is zero.
		/// </summary>
		public RequirementExplanation Explain() { return Loc.Get(start.x == 0 ? "reqs.anchoredsideright" : "reqs.anchoredsideleft"); }
	}
}
