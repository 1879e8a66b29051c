/*
 * Reports the player's current prestige as goal progress. The value is re-read at startup, on
 * every prestige update and at each day change, and both subscriptions are dropped when the goal
 * is removed.
 */
using static Logger;
using UnityEngine;
using Game.Session.Sim;
using Game.Systems.Events;

namespace Game.Session.Quests {
	// Goal is completed when the player has the specified amount of prestige points
	public class GoalHavePrestige : BaseGoal {

		public GoalHavePrestige() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.prestige.OnPrestigeUpdated.Add(OnPrestigeChange);
			// Recounting at day change also picks up prestige changes that did not raise the
			// update event.
			Game.ctx.clock.onDayChange.Add(OnDayChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.clock.onDayChange.Remove(OnDayChange);
			Game.ctx.sim.prestige.OnPrestigeUpdated.Remove(OnPrestigeChange);
		}

		// event handlers ..................

		private void OnDayChange() {
			Recount(startup: false);
		}

		private void OnPrestigeChange() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			// The cast drops any fractional part, so a prestige of 49.9 reports 49.
			int trueValue = (int)Game.ctx.sim.prestige.GetPrestigeCurrent();
			RegisterProgress(trueValue, startup);
		}
	
	}

}
