/*
 * A tutorial action that stops successfully once the pending state of a support task matches
 * expected. The task is identified by its type and target entity eid. Setting expected to true
 * waits for the service to appear, and setting it to false waits for it to clear.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Sim;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Input;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForServicePending : GameAction {
		public int eid;
		public SupportTaskType task;
		public bool expected;

		public TutWaitForServicePending () : base() { }
		public override GameAction Clone() { return new TutWaitForServicePending{ eid = this.eid, task = this.task, expected = this.expected};}

		internal override void OnUpdate () {
			base.OnUpdate();
			// A task counts as pending while it is either waiting or assigned.
			var servicePending = Game.ctx.sim.support.IsTargetTaskWaiting(this.task, this.eid) || Game.ctx.sim.support.IsTargetTaskAssigned(this.task, this.eid);
			if (servicePending == this.expected) {
				this.Stop(true);
			}
		}
	}
}
