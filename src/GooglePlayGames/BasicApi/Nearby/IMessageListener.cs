namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// An IMessageListener receives callbacks during certain points in the lifecycle of a message.
	/// </summary>
	public interface IMessageListener
	{
		/// <summary>
		/// Called when we receive a payload from a remote endpoint.
		/// </summary>
		/// <param name='remoteEndpointId'>
		/// The remote endpoint that initiated this payload.
		/// </param>
		/// <param name='data'>
		/// The bytes of the payload.
		/// </param>
		/// <param name='isReliableMessage'>If true,
		/// indicating that the message was sent using 
		/// <see cref="IConnectionRequest.SendReliable()"/>; otherwise, 
		/// the message was unreliable.</param>
		void OnMessageReceived(string remoteEndpointId, byte[] data, 
			bool isReliableMessage);


		/// <summary>
		/// Called when a remote endpoint has been disconnected or otherwise lost. 
		/// 
		/// Note that this will only be called for endpoints that we were previously 
		/// connected to (either through incoming or outgoing connection requests).
		/// </summary>
		/// <param name='remoteEndpointId'>
		/// The endpoint ID of the remote endpoint that dropped.
		/// </param>
		void OnRemoteEndpointDisconnected(string remoteEndpointId);  
	}
}
