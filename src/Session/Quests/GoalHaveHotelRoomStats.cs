using static Logger;
using UnityEngine;

using Game.Util;
using Game.Session.Board;
using Game.Services;
using Game.Session.Sim;

namespace Game.Session.Quests {
	// Completes when the number of occupied rooms satisfies the stat target, either by percentage, occupied count or total count
	public class GoalHaveHotelRoomStats : BaseGoal {

		// The scope determines if we're interested in totals, or a subset of the total
		public enum Scope {
			Totals,
			ByTemplate,
		}
		
		public enum Type {
			OccupiedPercent,
			OccupiedCount,
			TotalCount,
		}

		public Scope scope;

		// The number-based stat within a certain scope that the goal is checking against
		public Type type;

		// Room template to identify the count target, but only if the scope indicates it
		public string roomtemplate;

		public GoalHaveHotelRoomStats() {
			
		}

		public override void OnAdded() {
			Game.ctx.sim.hotel.OnReservationsChanged.Add(OnReservationSummariesChanged);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.hotel.OnReservationsChanged.Remove(OnReservationSummariesChanged);
		}
		
		// event handlers ..................

		private void OnReservationSummariesChanged() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int count = GetCount();
			RegisterProgress(count, startup);
		}

		private int GetCount() {
			string useKey = (scope == Scope.Totals) ? "TOTAL" : roomtemplate;
			if (useKey == null) {
				Warning("Missing hotel room template in goal");
				return 0;
			}
			var dict = Game.ctx.sim.hotel.GetReservationSummariesUnsafe();
			var summary = dict.FindOrDefault(useKey);
			switch (type) {
			case Type.OccupiedCount: return summary.roomsreserved;
			case Type.TotalCount: return summary.roomstotal;
			default: return (int)System.Math.Round(100f * summary.occupancyrate);
			}
		}

	}

}
