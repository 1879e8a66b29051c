using System;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Delegate to be invoked when an invitation is received.
	/// This delegate can be registered via
	/// <see cref="IPlayGamesClient.RegisterInvitationDelegate"/>.
	/// This delegate will be invoked while there are pending
	/// invitations that have not been consumed by the game (via
	/// <see cref="IPlayGamesClient.GetInvitationFromNotification"/>).
	/// The delegate should analyze the invitation and
	/// decide whether to:
	/// <list type="bullet">
	/// <item><description>Automatically accept this invitation and start the game UI</description></item>
	/// <item><description>Store the invitation (via the <see cref="IPlayGamesClient.GetInvitationFromNotification"/>
	/// method) and continue executing other parts of the game (such as a main menu), giving the user the chance
	/// to look at their pending invitations and manually accept it when they choose; or</description></item>
	/// <item><description>Ignore the invitation as long as the game runs: in this case, you should call
	/// <see cref="IPlayGamesClient.GetInvitationFromNotification"/> periodically until it returns null,
	/// so it can be "flushed" and priodic invocations of this delegate resume happening.</description></item>
	/// </list>
	/// </summary>
	/// <seealso cref="IPlayGamesClient.RegisterInvitationDelegate" />
	/// <param name="invitation">The invitation received. The game should decide whether to accept or cache this invitation,
	///                          and then call the corresponding AcceptInvitation method (<see cref="TurnBasedMultiplayer.AcceptInvitation" />
	///                          or <see cref="RealTimeMultiplayer.AcceptInvitation"/>), as appropriate.</param>
	/// <param name="shouldAutoAccept">If true, means that the invitation should be automatically accepted because
	///                                the user used the in-game UX to accept it (selected it from an invitation inbox
	///                                view, for example).</param>
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
