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
	// Completes when the number of peeps of a certain type or class reach a value
	public class GoalHavePeepCount : BaseGoal {

		public enum CountType {
			AllPeeps,
			AllLocals,
			AllVisitors,
			SpecificPeeps,
			AllHotelGuests,
		}

		// Type of count being checked
		public CountType count;

		// If the count type refers to specific peeps, this is the peep type inside the peeps
		// component
		public PeepType type;

		public GoalHavePeepCount() {
			
		}

		public override void OnAdded() {
			Game.ctx.board.peeppos.OnPeepCountChange.Add(OnPeepCountChange);
			Recount(startup: true);
		}

		public override void OnRemoved() {
			Game.ctx.board.peeppos.OnPeepCountChange.Remove(OnPeepCountChange);
		}
		
		// event handlers ..................

		private void OnPeepCountChange(int newcount) {
			Recount(startup: false);
		}

		// core ............................

		private void Recount(bool startup) {
			int trueValue = 0;
			switch (count) {
			case CountType.SpecificPeeps: trueValue = Game.ctx.board.peeppos.GetCountByType(type); break;
			case CountType.AllLocals: trueValue = Game.ctx.board.peeppos.GetCountLocals(); break;
			case CountType.AllVisitors: trueValue = Game.ctx.board.peeppos.GetCountNonLocals(); break;
			case CountType.AllHotelGuests: trueValue = Game.ctx.board.peeppos.GetCountHotelGuestsOnly(); break;
			case CountType.AllPeeps:
			default: trueValue = Game.ctx.board.peeppos.GetCountTotal(); break;
			}
			RegisterProgress(trueValue, startup);
		}
	
	}

}
