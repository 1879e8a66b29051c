/*
 * Counts how many performers from a configured list are currently active and reports that total as
 * goal progress. The count is read once when the goal is added, then again on each performance
 * change event, whatever performer or start flag the event carries.
 */
using System.Collections.Generic;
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
	// Goal is completed when the player has N active performers among the listed ones
	public class GoalHavePerformersActive : BaseGoal {
		
		/// <summary>
		/// With an empty list the goal always reports zero.
		/// </summary>
		public List<string> performerids = new List<string>();

		public GoalHavePerformersActive() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.eventspaces.OnPerformanceChange.Add(OnPerformanceChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.eventspaces.OnPerformanceChange.Remove(OnPerformanceChange);
		}

		// event handlers ..................

		private void OnPerformanceChange(PerformerRecord record, bool started) {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int count = GetCount();
			RegisterProgress(count, startup);
		}

		/// <summary>
		/// Sums the per-id counts from the event spaces data, so an id listed twice is counted
		/// twice; with counts of 1 and 2 for two ids the result is 3.
		/// </summary>
		private int GetCount() {
			int count = 0;
			var smgr = Game.ctx.sim.eventspaces;
			foreach (var performerid in performerids) {
				count += smgr.data.FindPerformerCount(performerid);
			}
			return count;
		}

	}

}
