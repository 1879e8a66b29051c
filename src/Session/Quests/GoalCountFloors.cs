/*
 * Reports how far the facility reaches above or below ground level as the goal's progress value.
 * Adding the goal subscribes to building stats changes and runs a first recount flagged as
 * startup; removing it unsubscribes the same handler.
 */
using UnityEngine;

using Game.Systems.Events;

using Game.Session.Sim;
using Game.Session.Board;
using Game.Session.Entities;

namespace Game.Session.Quests {
	// The number of floors under and above the facility level
	public class GoalCountFloors : BaseGoal {

		// Parameters of the goal
		public bool aboveground = true;
		
		public GoalCountFloors() {
			
		}

		public override void OnAdded() {
			Game.ctx.board.space.onBuildingStatsChanged.Add(OnBuildingChanged);
			RecountUnits(true);
		}

		public override void OnRemoved() {
			Game.ctx.board.space.onBuildingStatsChanged.Remove(OnBuildingChanged);
		}

		// event handlers ..................

		private void OnBuildingChanged() {
			RecountUnits(false);
		}

		// core ............................

		private void RecountUnits(bool startup) {
			var stats = Game.ctx.board.space.stats;
			// Above ground uses the highest floor index; below ground negates the lowest, so a
			// minFloor of -3 reports 3.
			int trueValue = aboveground ? stats.maxFloor : -stats.minFloor;
			RegisterProgress(trueValue, startup);
		}

	}

}
