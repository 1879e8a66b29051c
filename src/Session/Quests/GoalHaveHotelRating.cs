/*
 * Reports one hotel rating figure as goal progress: a whole percentage, a positive count or a
 * total count, read from one of four rating windows. The scope picks the window and the type picks
 * the figure. Progress is read once at startup when the goal is added, then again whenever the
 * hotel signals that ratings changed.
 */
using static Logger;
using UnityEngine;

using Game.Session.Board;
using Game.Services;
using Game.Session.Sim;
using static Game.Session.Sim.HotelManager;

namespace Game.Session.Quests {
	// Completes when the hotel rating satisfies the target, either by percentage, positive count or total count
	public class GoalHaveHotelRating : BaseGoal {

		// Select the quality rating axis
		public enum Scope {
			Overall,
			Recent,
			Today,
			Yesterday,
		}
		
		// Selects the type of comparison
		public enum Type {
			Percent,
			PositiveCount,
			TotalCount,
		}

		public Scope scope;
		public Type type;

		public GoalHaveHotelRating() {
			
		}

		/// <summary>
		/// Percent has no case of its own and falls into the default, as does any unlisted type
		/// value.
		/// </summary>
		private int GetCount() {
			switch (type) {
			case Type.PositiveCount: return GetPositiveCount();
			case Type.TotalCount: return GetTotalCount();
			// The cast truncates rather than rounds, so a percent of 0.874 gives 87.4 and reports
			// 87.
			default: return (int)(100f * GetPercentRaw());
			}
		}

		/// <summary>
		/// Overall has no case of its own, so it and any unlisted scope read the overall window;
		/// the two count getters below follow the same pattern.
		/// </summary>
		private float GetPercentRaw() {
			var ratdata = Game.ctx.sim.hotel.data.allratings;
			switch (scope) {
			case Scope.Today: return ratdata.today.percent;
			case Scope.Yesterday: return ratdata.yesterday.percent;
			case Scope.Recent: return ratdata.recent.percent;
			default: return ratdata.overall.percent;
			}
		}

		private int GetPositiveCount() {
			var ratdata = Game.ctx.sim.hotel.data.allratings;
			switch (scope) {
			case Scope.Today: return ratdata.today.positive;
			case Scope.Yesterday: return ratdata.yesterday.positive;
			case Scope.Recent: return ratdata.recent.positive;
			default: return ratdata.overall.positive;
			}
		}

		private int GetTotalCount() {
			var ratdata = Game.ctx.sim.hotel.data.allratings;
			switch (scope) {
			case Scope.Today: return ratdata.today.total;
			case Scope.Yesterday: return ratdata.yesterday.total;
			case Scope.Recent: return ratdata.recent.total;
			default: return ratdata.overall.total;
			}
		}

		/// <summary>
		/// The first recount passes startup as true so a rating already at the target is registered
		/// when the goal is added.
		/// </summary>
		public override void OnAdded() {
			Game.ctx.sim.hotel.OnRatingsChanged.Add(OnHotelRatingsChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.sim.hotel.OnRatingsChanged.Remove(OnHotelRatingsChange);
		}
		
		// event handlers ..................

		private void OnHotelRatingsChange() {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int count = GetCount();
			RegisterProgress(count, startup);
		}
	
	}

}
