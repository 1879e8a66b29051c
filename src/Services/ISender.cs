/*
 * Declares a sender whose receivers can be added, removed or cleared, and which is triggered by
 * Send.
 */
namespace Game.Services
{
	///
	/// Interface typically implemented by encapsulating data-flow structures.
	///
	public interface ISender
	{
		void Send();
		void AddReceiver( IReceiver receiver );
		void RemoveReceiver( IReceiver receiver );
		void RemoveAllReceivers();
	}
}
