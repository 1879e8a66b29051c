/*
 * A tutorial action that waits until every cell in a rectangle has a pipe of the configured range
 * type. It rechecks on each update and stops successfully when that is true.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Sim;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForUtilities : GameAction {
		public GridPos pos;
		public GridPos size;
		public RangeType type;

		public TutWaitForUtilities () : base() { }
		public override GameAction Clone() { return new TutWaitForUtilities{ pos = this.pos, size = this.size, type = type}; }

		internal override void OnUpdate () {
			base.OnUpdate();
			if (AllTilesHaveFloor()) {
				this.Stop(true);
			}
		}

		/// <summary>
		/// This checks pipes in infra, not floors. Unlike TutWaitForFloor, no cell is skipped, so
		/// any cell without such a pipe keeps the action waiting. A zero size succeeds at once.
		/// </summary>
		bool AllTilesHaveFloor() {
			var infra = Game.ctx.sim.infra;
			for (var iy = pos.y; iy < pos.y+size.y; iy += 1) {
				for (var ix = pos.x; ix < pos.x+size.x; ix += 1) {
					if (!infra.DoesHavePipe(type, new GridPos(ix, iy))) { return false; }
				}
			}
			return true;
		}
	}
}
