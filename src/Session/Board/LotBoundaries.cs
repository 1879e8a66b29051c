/*
 * The buildable lot inside the board, from the scenario's board settings: columns
 * left..left+width-1, floors bottom..top-1, and the cap on floor tiles. Consultant upgrades raise
 * the height and floor space caps.
 */
namespace Game.Session.Board
{
    public class LotBoundaries
    {
        public int left = -20;
        public int bottom = -5;
        public int width = 40;
        public int height = 25;
        public int floorspacecap = 0;

        public int right { get { return left + width; } }
        public int top { get { return bottom + height; } }

        public LotBoundaries Copy()
        {
            return (LotBoundaries)MemberwiseClone();
        }

        public bool IsInsideBoundaries(GridPos pos)
        {
            return pos.x >= left && pos.x < right && pos.y >= bottom && pos.y < top;
        }
    }
}
