using static Logger;
using UnityEngine;

using Game.Session.Board;
using Game.Session.Entities.Components;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Services;
using Game.Systems.Events;
using Game.Session.Sim;

namespace Game.Session.Quests {
	// Goal is completed when the player completes N golden ages
	public class GoalHaveGoldenAge : BaseGoal {
		
		public enum TestType {
			Started,
			Finished,
		}

		// The kind of golden history to test for, started or finished
		public TestType action;

		// The target golden age id
		public string goldenageid;

		public GoalHaveGoldenAge() {
			
		}

		public override void OnAdded() {
			Game.ctx.events.AddListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChanged);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.events.RemoveListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChanged);
		}

		// event handlers ..................

		private void OnGoldenAgeChanged(GameEvent gev) {
			Recount(startup: false);
		}
		
		// core ............................

		private void Recount(bool startup) {
			int count = GetCount();
			RegisterProgress(count, startup);
		}

		private int GetCount() {
			int complcount = Game.ctx.sim.goldenage.GetTotalActivations(goldenageid);
			bool active = (Game.ctx.sim.goldenage.GetActiveAgeIdOrNull() == goldenageid);
			switch (action) {
			case TestType.Started: return complcount; // always include the active one
			case TestType.Finished: return active ? (complcount - 1) : complcount;
			default:
				Warning("Unknown action type: " + action);
				return 0;
			}
		}

	}

}
