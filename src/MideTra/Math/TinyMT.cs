/*
 * The 32-bit Tiny Mersenne Twister (TinyMT32) with its default parameter set.
 */
namespace MideTra.Math
{
    public class TinyMT : IRandom
    {
        private const uint MAT1 = 0x8f7011ee;
        private const uint MAT2 = 0xfc78ff1f;
        private const uint TMAT = 0x3793fdff;
        private const uint MASK = 0x7fffffff;
        private const int MIN_LOOP = 8;
        private const int PRE_LOOP = 8;

        private readonly uint[] status = new uint[4];

        public TinyMT()
        {
            // Seeds with 1, so a generator that is never given a seed still repeats the same
            // sequence every run.
            Init(1);
        }

        public void Init(uint seed)
        {
            status[0] = seed;
            status[1] = MAT1;
            status[2] = MAT2;
            status[3] = TMAT;
            // i runs from 1 to 7 and i & 3 cycles the index through 1, 2, 3, 0, 1, 2, 3, so each
            // word is mixed with the word before it and the seed reaches all four.
            for (uint i = 1; i < MIN_LOOP; i++)
            {
                uint prev = status[(i - 1) & 3];
                status[i & 3] ^= i + 1812433253u * (prev ^ (prev >> 30));
            }
            // NextState never reads the top bit of status[0]; if every other bit is zero, it maps
            // the state to zero forever, so a fixed nonzero state is used instead.
            if ((status[0] & MASK) == 0 && status[1] == 0 && status[2] == 0 && status[3] == 0)
            {
                status[0] = 'T';
                status[1] = 'I';
                status[2] = 'N';
                status[3] = 'Y';
            }
            for (int i = 0; i < PRE_LOOP; i++) { NextState(); }
        }

        private void NextState()
        {
            uint y = status[3];
            uint x = (status[0] & MASK) ^ status[1] ^ status[2];
            x ^= x << 1;
            y ^= (y >> 1) ^ x;
            status[0] = status[1];
            status[1] = status[2];
            status[2] = x ^ (y << 10);
            status[3] = y;
            // This is all ones when y is odd and zero otherwise, so MAT1 and MAT2 are XORed in
            // only for odd y, without a branch.
            uint mask = (uint) -(int) (y & 1);
            status[1] ^= mask & MAT1;
            status[2] ^= mask & MAT2;
        }

        private uint Temper()
        {
            uint t0 = status[3];
            uint t1 = status[0] + (status[2] >> 8);
            t0 ^= t1;
            t0 ^= (uint) -(int) (t1 & 1) & TMAT;
            return t0;
        }

        public uint Generate()
        {
            NextState();
            return Temper();
        }

        public float GenerateFloat()
        {
            // The top 24 bits times 2^-24 give a float in [0, 1); 0xFFFFFFFF gives
            // 16777215/16777216, never 1.
            return (Generate() >> 8) * (1f / 16777216f);
        }
    }
}
