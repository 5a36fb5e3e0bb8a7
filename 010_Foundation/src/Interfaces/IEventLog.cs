namespace Foundation.Interfaces
{
    public delegate void EventLogActivatedHandler();

    /// <summary>
    /// The event log window.
    /// </summary>
    public interface IEventLog
    {
        void Initialize();
        /// <summary>
        /// Raised when the event log window is activated.
        /// </summary>
        event EventLogActivatedHandler EventLogActivated;
    }
}
