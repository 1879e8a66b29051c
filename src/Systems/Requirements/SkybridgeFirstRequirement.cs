using Game.Session.Entities.Config;
using Game.Systems.Values;
using Game.Systems;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Board;
using UnityEngine;
using Game.Services;

namespace Game.Systems.Requirements
{
	public class SkybridgeFirstRequirement : IPlacementRequirement
	{
		public bool CanPlace( EntityTemplate template, GridCell cell, GridPos root )
		{
			// a skybridge must have y-1 level support for the floor and at least one left or right support for it to not fall down.
			// at least one support support left or right is needed because otherwise we could dangle the skybridge from above without + or - support. 
			bool foo =
				root.y > 0 &&
				!FloorCheck.HasFloor( cell, 0, -1 ) && !FloorCheck.HasFloor( cell, 0, 1 ) &&
				(FloorCheck.HasFloor( cell, -1, 0 ) || FloorCheck.HasFloor( cell, 1, 0 )) &&
				FloorCheck.NeighborsOkay( cell, -1 ) && FloorCheck.NeighborsOkay( cell, 1 );

			return foo;
		}

		public RequirementExplanation Explain() { return Loc.Get( "ada.intro.title" ); }
	}
}
