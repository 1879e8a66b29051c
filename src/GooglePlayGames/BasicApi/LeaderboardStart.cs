namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The starting location of the score browser.
	/// </summary>
	public enum LeaderboardStart
	{
		/// <summary>
		/// Start the score list with the set of scores around the logged in player.
		/// </summary>
		PlayerCentered = 2,
		/// <summary>
		/// Start the score list with the set of scores from the top the of leaderboard.
		/// </summary>
		TopScores = 1
	}
}
