/*
 * A seedable pseudo-random generator. The range helpers (Generate(min, max), PickElement,
 * Shuffle...) are in RandomExtensions and work for every generator.
 */
namespace MideTra.Math
{
    public interface IRandom
    {
        void Init(uint seed);

        // a uniform 32-bit value
        uint Generate();

        // a uniform value in [0, 1)
        float GenerateFloat();
    }
}
