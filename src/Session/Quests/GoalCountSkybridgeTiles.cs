using UnityEngine;

using Game.Systems.Events;

using Game.Session.Sim;
using Game.Session.Board;
using Game.Session.Entities;

namespace Game.Session.Quests {
	// Goal is completed when there are at least X skybridge tiles built in the current facility
	public class GoalCountSkybridgeTiles : BaseGoal {

		// Parameters of the goal
		// There are no parameters
		
		public GoalCountSkybridgeTiles() {
			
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
			int trueValue = Game.ctx.board.space.stats.skybridgeTiles;
			RegisterProgress(trueValue, startup);
		}

	}

}
