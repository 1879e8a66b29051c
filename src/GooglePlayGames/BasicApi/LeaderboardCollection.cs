namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The leaderboard collection used to filter leaderboard metadata and data.
	/// </summary>
	public enum LeaderboardCollection
	{
		/// <summary>
		/// Leaderboards shared by all named game accounts (i.e., <b>Public</b> accounts).
		/// </summary>
		Public = 1,

		/// <summary>
		/// Leaderboards unique to the authenticated named game account (i.e., <b>Social</b>
		/// accounts).
		/// </summary>
		Social = 2,
	}
}
