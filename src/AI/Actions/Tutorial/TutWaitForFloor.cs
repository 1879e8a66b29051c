/*
 * A tutorial action that waits until every grid cell inside a rectangle has a floor. When
 * finishedonly is set, it also waits until each cell's wall entity is built. It rechecks on every
 * update and stops successfully once the condition holds.
 */
using UnityEngine;
using Game.Util;
using Game.Session.Board;
using Game.Session.Entities;

namespace Game.AI.Actions.Tutorial {
	public class TutWaitForFloor : GameAction {
		public GridPos pos;
		public GridPos size;
		public bool finishedonly;

		public TutWaitForFloor () : base() { }
		public override GameAction Clone() { return new TutWaitForFloor{ pos = this.pos, size = this.size, finishedonly = this.finishedonly}; }

		internal override void OnUpdate () {
			base.OnUpdate();
			if (AllTilesHaveFloor()) {
				this.Stop(true);
			}
		}

		bool AllTilesHaveFloor() {
			var grid = Game.ctx.board.grid;
			// The range is half-open, so pos (2,3) with size (2,1) checks only cells (2,3) and
			// (3,3). A zero or negative size checks nothing and succeeds at once.
			for (var iy = pos.y; iy < pos.y+size.y; iy += 1) {
				for (var ix = pos.x; ix < pos.x+size.x; ix += 1) {
					// don't just check if we have a floor, also check if it is finished.
					var gc = grid.FindGridCellOrNull(new GridPos(ix, iy));
					// Cells outside the grid are skipped rather than counted as missing.
					if (gc == null) { continue; }
					if (!gc.hasFloor) { return false; }
					if (this.finishedonly) {
						var wall = Game.ctx.entityman.Find(gc.wallId);
						// A wall id with no entity counts as unfinished, as does a wall whose
						// placement still needs building.
						if (wall == null || wall.components.placement.NeedsToBeBuilt()) { return false; }
					}
				}
			}
			return true;
		}
	}
}
