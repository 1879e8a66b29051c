/*
 * Decides whether a floor tile template may go on a cell by switching on the template's floor
 * type. Skybridges always pass, and tall-lobby types and unknown types are refused. Default floors
 * are checked against the board grid for rooftop units below, skybridges above or below, vertical
 * support, and side units that do not allow neighbours.
 */
using Game.Systems;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Board;
using UnityEngine;
using Game.Session.Entities.Config;
using Game.Services;

namespace Game.Systems.Requirements
{
	public class FloorBaseRequirement : IPlacementRequirement
	{

		public bool CanPlace( EntityTemplate template, GridCell cell, GridPos pos )
		{
			// A template without floor config cannot be classified, so it is refused with a
			// warning.
			if (template == null || template.floor == null)
			{
				Logger.Warning("Base floor requirement applied to unexpected template");
				return false;
			}
			
			switch (template.floor.floortype)
			{
				case FloorType.Skybridge:
					return true;

				case FloorType.Default:
					return ValidateDefaultFloorPlacement( template, cell, pos );

				case FloorType.TallLobbyBottom:
				case FloorType.TallLobbyMiddle:
				case FloorType.TallLobbyTop:
					return false;

				default:
					Logger.Warning("You invented a new floortype?");
					return false;
			}
		}

		/// <summary>
		/// Rules by row: a rooftop unit directly below always blocks. Rows 0 and -1 fail only under
		/// a skybridge. Rows above 0 need support and side units that allow neighbours. Rows below
		/// -1 need a supporting cell directly above.
		/// </summary>
		private bool ValidateDefaultFloorPlacement( EntityTemplate template, GridCell cell, GridPos pos )
		{
			if (HasFloorType(cell, FloorType.RooftopUnit, 0, -1))
				return false;
			if (pos.y == 0 || pos.y == -1)
				return !HasFloorType( cell, FloorType.Skybridge, 0, 1 );
			else if (pos.y > 0)
			{
				// Above ground, a default floor may sit neither directly on nor directly under a
				// skybridge.
				bool noClimbing = !HasFloorType(cell, FloorType.Skybridge, 0, -1) && !HasFloorType(cell, FloorType.Skybridge, 0, 1);
				bool neighborsOkay = NeighborsOkay(cell, -1) && NeighborsOkay(cell, 1);
				bool hasSupport = false;
				// Support comes from a supporting cell directly below, or from a non-zero
				// extension in the template's floor config, which waives that need.
				if (HasFloor(cell, 0, -1))
					hasSupport = true;
				else if (template.floor.extension != 0)
					hasSupport = true;
				return hasSupport && noClimbing && neighborsOkay;
			}
			else if (pos.y < -1)
				return HasFloor( cell, 0, 1 );
			else
				return false;
		}
		/// <summary>
		/// Reads the neighbour's supporting flag rather than hasFloor, and a missing neighbour
		/// counts as no support.
		/// </summary>
		private bool HasFloor(GridCell cell, int dx, int dy)
		{
			GridCell neighbor = Game.ctx.board.grid.FindGridCell(cell.pos.Add(dx, dy));
			if (neighbor == null)
				return false;
			return neighbor.supporting;
		}
		private bool HasFloorType(GridCell cell, FloorType ft, int dx, int dy)
		{
			GridPos pos = cell.pos.Add(dx, dy);
			// Positions off the grid count as having no floor of the given type.
			if (Game.ctx.board.grid.IsGridPosValid(pos))
			{
				GridCell neighbor = Game.ctx.board.grid.FindGridCell(pos);
				return neighbor != null && neighbor.hasFloor && neighbor.floorType == ft;
			}
			else
				return false;
		}
		/// <summary>
		/// Off-grid and unit-free neighbours pass; a neighbour with a unit passes only if that
		/// unit's placement config sets neighborsokay.
		/// </summary>
		private bool NeighborsOkay(GridCell cell, int dx)
		{
			GridPos pos = cell.pos.Add(dx, 0);
			if (Game.ctx.board.grid.IsGridPosValid(pos))
			{
				GridCell neighbor = Game.ctx.board.grid.FindGridCell(pos);
				if (neighbor.hasUnit)
					return Game.ctx.entityman.Find(neighbor.unitId).config.placement.neighborsokay;
			}
			return true;
		}

		public RequirementExplanation Explain() { return Loc.Get("ui.mohint.floor"); }
	}
}
