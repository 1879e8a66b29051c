/*
 * Marsaglia's xorshift128 generator. Its four state words are public fields, so a generator kept in
 * saved data continues its sequence after a load.
 */
namespace MideTra.Math
{
    public class Xorshift : IRandom
    {
        public uint x, y, z, w;

        public Xorshift()
        {
            Init(0);
        }

        public void Init(uint seed)
        {
            // spread the seed over the four words; the state must not be all zero
            x = seed ^ 123459876u;
            y = x * 1812433253u + 1;
            z = y * 1812433253u + 2;
            w = z * 1812433253u + 3;
            if ((x | y | z | w) == 0) { w = 88675123u; }
            for (int i = 0; i < 8; i++) { Generate(); }
        }

        public uint Generate()
        {
            uint t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ (t ^ (t >> 8));
            return w;
        }

        public float GenerateFloat()
        {
            return (Generate() >> 8) * (1f / 16777216f);
        }
    }
}
