namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// An IDiscoveryListener receives notifications when other endpoints are discovered.
	/// </summary>
	public interface IDiscoveryListener
	{
		/// <summary>
		/// Called when the local device is advertising and a remote endpoint sends a discovery request.
		/// </summary>
		/// <param name='discoveredEndpoint'>
		/// Information about the newly discovered endpoint.
		/// </param>
		void OnEndpointFound(EndpointDetails discoveredEndpoint);

		/// <summary>
		/// Called when we no longer see a remote endpoint nearby (e.g. it's moved out of range).
		/// Note that this will only be called for remote endpoints that were previous passed
		/// to <see cref="OnEndpointFound"/>
		/// </summary>
		/// <param name='lostEndpointId'>
		/// The endpoint ID of the lost endpoint.
		/// </param>
		void OnEndpointLost(string lostEndpointId);
	}
}
