/*
 * A range of floats, from included and to excluded. A power other than 1 bends the draw: the
 * uniform roll u in [0, 1) becomes u^power, so power 2 favours the from end. from may exceed to.
 */
namespace MideTra.Math
{
    public class RandomRangeF
    {
        public float from;
        public float to;
        public float power = 1f;

        public RandomRangeF() { }

        public RandomRangeF(float from, float to)
        {
            this.from = from;
            this.to = to;
        }

        public RandomRangeF(float from, float to, float power)
        {
            this.from = from;
            this.to = to;
            this.power = power;
        }

        // the value at roll u in [0, 1)
        public float Lerp(float u)
        {
            if (power != 1f) { u = (float) System.Math.Pow(u, power); }
            return from + (to - from) * u;
        }

        public override string ToString() { return "[" + from + ", " + to + ")"; }
    }
}
