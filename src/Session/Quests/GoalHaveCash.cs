using UnityEngine;

using Game.Session.Sim;
using Game.Systems.Events;

using static Game.Session.Sim.DailyLedger;

namespace Game.Session.Quests {
	// Goal is completed when the player has the specified amount of cash
	public class GoalHaveCash : BaseGoal {

		public GoalHaveCash() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.player.OnCashChange.Add(OnCashChange);
			RegisterProgress((int)Game.ctx.sim.player.cash, startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.player.OnCashChange.Remove(OnCashChange);
		}

		// core ............................

		private void OnCashChange(Money previous, Money current) {
			RegisterProgress((int)current, startup: false);
		}

	}

}
