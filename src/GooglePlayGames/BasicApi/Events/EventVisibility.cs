namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>
	/// The visibility of events.
	/// </summary>
    public enum EventVisibility
    {
		/// <summary>
		/// Specifies that the event is not normally shown to players.
		/// </summary>
        Hidden = 1,
		/// <summary>
		/// Specifies that the event is shown to players (for example, via Games UI).
		/// </summary>
        Revealed = 2
    }
}
