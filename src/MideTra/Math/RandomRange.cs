/*
 * A range of whole numbers, both ends included: {from: 1, to: 3} draws 1, 2 or 3.
 */
namespace MideTra.Math
{
    public class RandomRange
    {
        public int from;
        public int to;

        public RandomRange() { }

        public RandomRange(int from, int to)
        {
            this.from = from;
            this.to = to;
        }

        public override string ToString() { return "[" + from + ", " + to + "]"; }
    }
}
