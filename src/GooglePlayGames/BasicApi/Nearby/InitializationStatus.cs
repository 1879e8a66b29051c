namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// An enum which represents the status of initializing the Nearby Connection API
	/// </summary>
	public enum InitializationStatus
	{
		/// <summary>
		/// Everything worked, fire it up!
		/// </summary>
		Success = 0,
		/// <summary>
		/// We detected a higher version of APIs is available and need to update to it!
		/// </summary>
		VersionUpdateRequired = 1,
		/// <summary>
		/// An unspecified error occurred
		/// </summary>
		InternalError = 2
	}
}
