using System;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Delegate to be invoked when a turn-based match event has occurred.
    /// An event like this occurs when the game logic needs to be made aware
    /// of a match-related event (such as an invitation to a match, match
    /// having been updated, or match having ended).
    /// <para/>
    /// This delegate can be registered via
    /// <see cref="IPlayGamesClient.RegisterMatchDelegate"/>.
    /// This delegate will be invoked while there are pending
    /// match events that have not been consumed by the game and
    /// which occurred in response to a notification.
    /// A notification is a matter of the system UI showing the
    /// user that a match has pending actions. For example,
    /// if you receive an invitation to play a match, the system
    /// (Android or iOS OS) will show a notification to the user. 
    /// If the user dismisses that notification without taking the
    /// associated action (accepting the invitation), that match
    /// event should still be handled somehow by the game.
    /// That's what this delegate is for: so that clients of this class
    /// (such as the game) can call
    /// <see cref="IPlayGamesClient.GetMatch" /> or
    /// <see cref="IPlayGamesClient.GetInvitationFromNotification" /> to
    /// consume events that haven't been handled. The game can decide where
    /// to best handle these outstanding events (either right there, in a delegate,
    /// or asynchronously).
    /// <para/>
    /// Note that the delegate will be dispatched in the Unity main thread, so it
    /// is safe to make Unity calls inside the delegate implementation.
    /// </summary>
    /// <seealso cref="IPlayGamesClient.RegisterMatchDelegate" />
    /// <param name="match">The match to be handled. Game should consume this by
    ///                     either showing UI to allow the user to decide whether to accept
    ///                     the invitation to this match, or by informing the match
    ///                     and beginning gameplay (the decision is up to the game).</param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
