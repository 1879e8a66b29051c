namespace Game.Services
{
	///
	/// Interface typically implemented by encapsulating data-flow structures.
	///
	public interface IReceiver
	{
		///
		/// Method invoked when message is received.
		///
		void OnReceive( ISender sender );
	}
}
