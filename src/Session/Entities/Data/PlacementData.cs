/*
 * Saved position state of an entity: grid and world position, whether it is inserted into the
 * grid, built, and broken.
 */
using Game.Session.Board;

namespace Game.Session.Entities.Data
{
    public class PlacementData
    {
        public static readonly GridPos INVALID_GRID_POS = new GridPos(-99999, -99999);
        public static readonly WorldPos INVALID_POS_VECTOR = new WorldPos(-999999f, -999999f);

        public GridPos gridpos = INVALID_GRID_POS;
        public WorldPos worldpos = INVALID_POS_VECTOR;
        public bool inserted;
        public bool isbuilt;
        public bool broken;

        // not on the board's grid (not placed yet, or off the map)
        public bool invalidpos
        {
            get
            {
                if (gridpos.x == INVALID_GRID_POS.x && gridpos.y == INVALID_GRID_POS.y) { return true; }
                return !Game.ctx.board.grid.IsGridPosValid(gridpos);
            }
        }
    }
}
