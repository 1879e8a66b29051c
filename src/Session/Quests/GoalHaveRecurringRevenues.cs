using System.Linq;
using static Logger;
using UnityEngine;

using Game.Session.Sim;
using Game.Systems.Events;
using static Game.Session.Sim.DailyLedger;

namespace Game.Session.Quests {

	// Goal is completed when the player recurring revenues reach the specified amount in a single day
	public class GoalHaveRecurringRevenues : BaseGoal {

		public bool yesterday; // if the revenue should come from yesterday, or today

		public GoalHaveRecurringRevenues() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.biz.AfterDailyRevUpdate.Add(OnDailyRevUpdate);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.biz.AfterDailyRevUpdate.Remove(OnDailyRevUpdate);
		}

		// event handlers ..................

		private void OnDailyRevUpdate() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			var ledger = yesterday ? Game.ctx.sim.player.history.yesterday : Game.ctx.sim.player.history.today;
			int trueValue = (int)ledger.SumRecurRevs();
			RegisterProgress(trueValue, startup);
		}

	}

}
