/*
 * Extent of the whole board grid in cells, from the scenario's board settings: the grid spans
 * columns left..left+width-1 and floors bottom..bottom+height-1.
 */
namespace Game.Session.Board
{
    public class BoardBoundaries
    {
        public int left = -60;
        public int bottom = -10;
        public int width = 120;
        public int height = 100;

        public int right { get { return left + width; } }
        public int top { get { return bottom + height; } }
    }
}
