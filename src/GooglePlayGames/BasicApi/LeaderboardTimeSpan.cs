namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The time span used to filter the result set when fetching leaderboard data.
	/// </summary>
	public enum LeaderboardTimeSpan
	{
		/// <summary>
		/// Daily leaderboard results.
		/// </summary>
		/// <remarks>
		/// The time intervals described by the leaderboard result sets represent
		/// intervals according to the geographic locale of the player. This means that
		/// there may be some variation in the day, week, or month represented by a result
		/// set.
		/// </remarks>
		Daily = 1,

		/// <summary>
		/// All time leaderboard results.
		/// </summary>
		/// <remarks>
		/// This is the default value. Results are always limited to a certain locale based
		/// on a player's language settings. The time intervals described by the leaderboard
		/// result sets represent intervals according to the geographic locale of the player.
		/// This means that there may be some variation in the day, week, or month represented
		/// by a result set.
		/// </remarks>
		AllTime = 3,

		/// <summary>
		/// Weekly leaderboard results.
		/// </summary>
		Weekly = 2
	}
}
