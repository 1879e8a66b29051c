/*
 * An object kept in an ObjectPool: Reset clears it when it goes back to the pool.
 */
namespace MideTra.Utils
{
    public interface IObjectPoolElement
    {
        void Reset();
    }
}
