/*
 * A service of the game: started once with Initialize and stopped with Release.
 */
namespace MideTra.Services
{
    public interface IService
    {
        void Initialize();
        void Release();
    }
}
