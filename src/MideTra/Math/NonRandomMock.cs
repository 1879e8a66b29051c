/*
 * A stand-in generator without randomness: every draw returns the seed given to Init, so a choice
 * made with it depends only on that seed (an entity id, the time of day...).
 */
namespace MideTra.Math
{
    public class NonRandomMock : IRandom
    {
        public uint value;

        public void Init(uint seed)
        {
            value = seed;
        }

        public uint Generate()
        {
            return value;
        }

        public float GenerateFloat()
        {
            return (value >> 8) * (1f / 16777216f);
        }
    }
}
