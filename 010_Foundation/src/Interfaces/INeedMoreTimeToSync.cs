namespace Foundation.Interfaces
{
    /// <summary>
    /// To be implemented by objects that has some extra work to be done during sync completion process.
    /// </summary>
    public interface INeedMoreTimeToSync
    {
        /// <summary>
        /// Subscribe for more time and do some work
        /// </summary>
        void StartSubscribe();

        /// <summary>
        /// END subscribing
        /// </summary>
        void EndSubscribe();

        /// <summary>
        /// Check for completed all work just after EndSubscribe is called
        /// </summary>
        bool SubscribeComplete { get; }
    }
}
