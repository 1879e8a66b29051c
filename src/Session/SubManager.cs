/*
 * Declares a component that is initialized with its owning manager and later released.
 */
namespace Game.Session {
	public interface SubManager<M> {
		void Initialize(M manager);
		void Release();
	}
}
