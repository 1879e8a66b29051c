/*
 * A service that is also updated once per frame.
 */
namespace MideTra.Services
{
    public interface IUpdateService : IService
    {
        void Update();
    }
}
