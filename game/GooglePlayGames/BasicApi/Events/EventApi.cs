using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Type of visibility of an event.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// The event should be hidden from UI surfaces.
        /// </summary>
        Hidden = 1,
        /// <summary>
        /// The event should be revealed to users.
        /// </summary>
        Revealed = 2
    }

    /// <summary>
    /// The interface for interacting with the Event API.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Loads all the events.
        /// </summary>
        /// <param name="source">A parameter indicating whether to fetch from cache. We recommend
        /// passing in DataSource.ReadCacheOrNetwork unless there's a specific need for fresh
        /// data.</param>
        /// <param name="callback">A callback used when the events have been loaded.</param>
        void FetchAllEvents(
            DataSource source,
            System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Loads the specified event.
        /// </summary>
        /// <param name="source">A parameter indicating whether to fetch from cache or network.
        /// ReadCacheOrNetwork prefers cached data, ReadNetworkOnly prefers fresh data.</param>
        /// <param name="eventId">Event ID being loaded.</param>
        /// <param name="callback">Callback that will return an event.</param>
        void FetchEvent(
            DataSource source,
            string eventId,
            System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the specified event by the specified number of steps.
        /// Can be used with any event ID, even ones that have not yet been created/defined.
        /// </summary>
        /// <param name="eventId">Event ID being incremented.</param>
        /// <param name="stepsToIncrement">The number of steps to increment the event by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
