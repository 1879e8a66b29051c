namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Where data should be loaded from. This parameter is passed to calls that
	/// read achievement and leaderboard data, to indicate whether data should be
	/// fetched over the network (if available) or only read from the local cache,
	/// even if it is outdated.
	/// </summary>
	public enum DataSource
	{
		/// <summary>
		/// Read data from the network if the player is authenticated and the network 
		/// is available. If not, read the data from the local cache, even if it is outdated.
		/// </summary>
		ReadCacheOrNetwork = 0,

		/// <summary>
		/// Read data from the network, and fail if the network is not available or if the user is not 
		/// authenticated. Should only be used when staleness is unacceptable and the UX can handle failure. You
		/// can use Social.localUser.authenticated to determine if the user is authenticated (synchronously) or
		/// not.
		/// </summary>
		ReadNetworkOnly = 1,
	}
}
