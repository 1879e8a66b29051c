/*
 * Grid cells (relative to the unit's root) that people cannot walk through while the unit stands
 * there: taken out of the navigation ranges when it is built, put back when it is removed.
 */
using System.Collections.Generic;
using Game.Session.Board;

namespace Game.Session.Entities.Config
{
    public class NavigationOverride
    {
        public List<GridPos> cells;

        public void DeleteNav(GridPos root)
        {
            if (cells == null) { return; }
            foreach (var offset in cells) { Game.ctx.board.ranges.RemoveFromARange(RangeType.Nav, root.Add(offset)); }
        }

        public void RestoreNav(GridPos root)
        {
            if (cells == null) { return; }
            foreach (var offset in cells) { Game.ctx.board.ranges.EnsureInARange(RangeType.Nav, root.Add(offset)); }
        }
    }
}
