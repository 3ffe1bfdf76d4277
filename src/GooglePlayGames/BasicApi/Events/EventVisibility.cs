namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Event visibility level.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Hidden events will not be shown in event listings returned by the server unless their ID is
        /// explicitly specified. They will also not be shown in quest sharing interfaces. However, quests
        /// that are based on a hidden event will still be shown in player quest lists.
        /// See <seealso cref="IEventsClient"/> and <seealso cref="IQuestsClient"/> for more information on
        /// listings.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Events with Revealed status will appear in all API listings and share interfaces.
        /// </summary>
        Revealed
    }
}
