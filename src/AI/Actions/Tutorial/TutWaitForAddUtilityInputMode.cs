/*
 * A tutorial action that stops successfully once the top input mode is a pipe-adding mode whose
 * range type matches the configured one.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Board;
using Game.Session.Input;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForAddUtilityInputMode : GameAction {
		public RangeType type;

		public TutWaitForAddUtilityInputMode () : base() { }
		public override GameAction Clone() { return new TutWaitForAddUtilityInputMode{ type = this.type}; }

		internal override void OnUpdate () {
			base.OnUpdate();
			// Any other mode on top makes the as-cast yield null, so the type is compared only for
			// pipe modes.
			var mode = Game.serv.input.Peek() as AddPipeInputMode;
			if (mode != null && mode.type == type) {
				this.Stop(true);
			}
		}
	}
}
