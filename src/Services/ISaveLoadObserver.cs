/*
 * Lets an object prepare before a save and react after a load.
 */
namespace Game.Services
{
	public interface ISaveLoadObserver
	{
		void OnBeforeSave();
		void OnAfterLoad();
	}
}
