using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Client for accessing and updating events.
    /// This client allows games to easily create and manage progress metrics within a game.
    /// Each event has an ID that the client and server use to refer to the event. You can obtain the id from the Developer Console's Events page, as a string that looks like "CgkI7trE0MkUEAIQAQ" (not this actual value though).
    /// Each event has the following information:
    /// - ID - this is how events are referred to in the API.
    /// - Name - this is the human-readable name of the event.
    /// - Description - this is the human-readable description of the meaning of an event.
    /// - Visibility - this indicates whether the event will be visible in Leaderboards listings.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events.
        /// </summary>
        ///  <param name="source">Source of data.</param>
        /// <param name="callback">Callback for the response.</param>>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches the event specified.
        /// </summary>
        /// <param name="eventId">Event ID.</param>
        /// <param name="source">Source of data.</param>
        /// <param name="callback">Callback for the response.</param>>
        void FetchEvent(DataSource source, string eventId,
            Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments an event by a given number of steps.
        /// The server manages the event state.
        /// This method updates the local state immediately and sends a request to the server.
        /// The event must be created through the developer console.
        /// </summary>
        /// <remarks>
        /// The modification is applied locally until the next sync operation, and may be
        /// visible locally using the appropriate calls to get and list events.
        /// Data will only be synchronized while the user is signed in.This means that
        /// if increments occur while the player is offline, they will be
        /// tracked in a pending increment and immediately synchronized with the server
        /// when balance is restored.
        /// </remarks>
        /// <param name="eventId">Event ID.</param>
        /// <param name="stepsToIncrement">The number of steps to increment the event by.
        /// Must be a positive number. </param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
