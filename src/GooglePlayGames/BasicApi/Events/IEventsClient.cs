using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Provides functionality for in-game events.
    /// </summary>
    /// <example>
    ///  // get the PlayGamesClientConfiguration (recommended)
    /// PlayGamesClientConfiguration config = ...;
    ///
    /// // enable Events, plus others you need
    /// PlayGamesClientConfiguration newConfig = new PlayGamesClientConfiguration.Builder(config)
    ///                           .EnableEvents()
    ///                           .Build();
    ///
    /// // now apply it
    /// PlayGamesClientConfiguration.DefaultConfiguration = newConfig;
    /// </example>
    public interface IEventsClient
    {
        /// <summary>
        /// Increment the specified event by the given number of steps.
        /// </summary>
        /// <param name="eventId">Id of the event to increment.</param>
        /// <param name="stepsToIncrement">Number of steps to increment by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);


        /// <summary>
        /// Fetches all events accessible to the player.
        /// </summary>
        /// <remarks>
        /// This will load the events for active events revealed to the player.
        /// Hidden events will not be included.
        /// </remarks>
        /// <param name="source">The source from which events should be loaded.</param>
        /// <param name="callback">Callback will be invoked upon completion of the loading
        /// operation. If the status code indicates success, the list object passed to the callback will contain all events
        /// available to the player.</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches a specific event.
        /// </summary>
        /// <param name="eventId">Identifier for the specific event to load.</param>
        /// <param name="source">The source from which events should be loaded.</param>
        /// <param name="callback">Callback will be invoked upon completion of the loading
        /// operation. If the status code indicates success, the event object passed to the callback will contain the
        /// requested event.  Note that the event object may be <c>null</c> if the player has no progress towards the event
        /// or has never interacted with the event previously.</param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
    }

}
