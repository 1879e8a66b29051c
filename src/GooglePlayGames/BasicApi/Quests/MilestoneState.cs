namespace GooglePlayGames.BasicApi.Quests
{
	/// <summary>
	/// Represents the state of a milestone attached to a quest, from the point of view
	/// of the currently authenticated player.
	/// </summary>
	public enum MilestoneState
	{
		/// <summary>
		/// The local player has not started on this milestone yet. In this state, the player will only
		/// see the name and description, but not the details about the milestone.
		/// </summary>
		NotStarted = 1,
		/// <summary>
		/// The local player has started on this milestone but has not completed it yet. In this state,
		/// the player will see all the details of the milestone, including the completion criteria (such
		/// as the number of events to accumulate, or the steps to achieve).
		/// </summary>
		NotCompleted = 2,
		/// <summary>
		/// The local player has completed this milestone, but has not claimed the reward yet. In this state,
		/// the reward will be available for claiming via <see cref="IQuestMilestone.Claim"/>.
		/// </summary>
		CompletedNotClaimed = 3,
		/// <summary>
		/// The local player has completed this milestone and claimed the reward. In this state, a repeatable milestone
		/// is essentially in a completed state, ready to repeat when the player accomplishes it again (there are more
		/// events to accumulate to accomplish it again), but the reward for achieving this milestone once has been
		/// claimed.
		/// </summary>
		Claimed = 4,
	}
}
