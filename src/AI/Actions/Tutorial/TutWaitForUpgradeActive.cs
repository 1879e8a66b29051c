/*
 * A tutorial action that polls on each update and stops successfully once the consultants system
 * reports the upgrade with the given id as active.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Board;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForUpgradeActive : GameAction {
		public string id;

		public TutWaitForUpgradeActive () : base() { }
		public override GameAction Clone() { return new TutWaitForUpgradeActive {id = this.id}; }

		internal override void OnUpdate () {
			base.OnUpdate();
			if (Game.ctx.sim.consultants.IsUpgradeActive(this.id)) {
				this.Stop(true);
			}
		}
	}
}
