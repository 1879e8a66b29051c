/*
 * A tutorial action that checks the top of the input mode stack on each update and stops
 * successfully once that mode is an add-floor mode.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Board;
using Game.Session.Input;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForAddFloorInputMode : GameAction {

		public TutWaitForAddFloorInputMode () : base() { }
		public override GameAction Clone() { return new TutWaitForAddFloorInputMode(); }

		internal override void OnUpdate () {
			base.OnUpdate();
			if (Game.serv.input.Peek() is AddFloorInputMode) {
				this.Stop(true);
			}
		}
	}
}
