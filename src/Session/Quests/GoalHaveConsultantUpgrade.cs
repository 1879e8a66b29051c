using UnityEngine;

using Game.Session.Sim;
using Game.Systems.Events;

namespace Game.Session.Quests {
	// Goal is completed when the player activates a certain stack of consultant cards
	// Note that the UI has two levels of sorting: families and stacks. Goals are concerned with stacks here
	public class GoalHaveConsultantUpgrade : BaseGoal {

		// The id of the consultant card stack for the goal
		public string upgradeid;

		public GoalHaveConsultantUpgrade() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.consultants.onUpgradesChanged.Add(OnUpgradesChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.consultants.onUpgradesChanged.Remove(OnUpgradesChange);
		}

		// event handlers ..................

		private void OnUpgradesChange() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int count = Game.ctx.sim.consultants.IsUpgradeActive(upgradeid) ? 1 : 0;
			RegisterProgress(count, startup);
		}
	}

}
