using static Logger;
using UnityEngine;

using Game.Session.Sim;

using static Game.Session.Sim.DailyLedger;

namespace Game.Session.Quests {
	// Goal is completed when the player revenues reach the specified amount in a single day
	public class GoalHaveRevenues : BaseGoal {

		public GoalHaveRevenues() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.player.OnHistoryChange.Add(OnHistoryChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.player.OnHistoryChange.Remove(OnHistoryChange);
		}

		// event handlers ..................

		private void OnHistoryChange() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int trueValue = (int)Game.ctx.sim.player.history.yesterday.SumRevs();
			RegisterProgress(trueValue, startup);
		}

	}

}
