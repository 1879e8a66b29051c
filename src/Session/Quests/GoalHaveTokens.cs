using UnityEngine;
using Game.Services;
using Game.Systems.Events;
using Game.Session.Sim;

namespace Game.Session.Quests {
	// Goal is completed when the player has the specified amount of tokens of the given type
	public class GoalHaveTokens : BaseGoal {

		public TokenType token;

		public GoalHaveTokens() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.player.OnTokenChange.Add(OnTokenChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.player.OnTokenChange.Remove(OnTokenChange);
		}

		// core ............................

		private void OnTokenChange(TokenType type, int previous, int current) {
			if (type == token) {
				Recount(startup: false);
			}
		}
		
		private void Recount(bool startup) {
			int trueValue = Game.ctx.sim.player.GetTokens(token);
			RegisterProgress(trueValue, startup);
		}

	}

}
