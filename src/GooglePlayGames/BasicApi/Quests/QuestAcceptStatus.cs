namespace GooglePlayGames.BasicApi.Quests
{
	/// <summary>
	/// Enumerates the possible outcomes of calling <see cref="IQuest.Accept"/>.
	/// </summary>
	public enum QuestAcceptStatus
	{
		/// <summary>
		/// The request succeeded and the accepted quest is returned
		/// </summary>
		Success = 0,

		/// <summary>
		/// There was an internal error, or the server was down.
		/// </summary>
		InternalError = 2,

		/// <summary>
		/// An attempt was made to accept a quest while not authenticated. Certain API
		/// actions (such as submitting a score) are only allowed via a signed-in user with
		/// a known account.
		/// </summary>
		NotAuthorized = 3,

		/// <summary>
		/// A network timeout occurred.
		/// </summary>
		Timeout = 4,

		/// <summary>
		/// The quest is no longer available for the user to accept.
		/// </summary>
		QuestNoLongerAvailable = 5,

		/// <summary>
		/// The quest is not yet started, and the user is not allowed to accept it yet.
		/// </summary>
		QuestNotStarted = 6,

		/// <summary>
		/// An unexpected parameter was passed, such as a null pointer or empty string. Review the inner
		/// exception for more details.
		/// </summary>
		BadInput = 1,
	}
}
