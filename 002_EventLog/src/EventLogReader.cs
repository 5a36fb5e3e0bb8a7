/*
 * Routes each log entry to one of three static events by its priority, passing its priority, type,
 * category and ID. If no handler is attached for that band, the entry goes unannounced.
 */
using System;

namespace EventLog
{
    public delegate void LogPriorityEventHandler(logPriority priority, logType type, logCategory category, UInt64 errID);

    /// <summary>
    /// Announces each entry the log takes, by its priority (Critical counts as High).
    /// </summary>
    public static class EventLogReader
    {
        public static event LogPriorityEventHandler HighPriorityEvent;
        public static event LogPriorityEventHandler MediumPriorityEvent;
        public static event LogPriorityEventHandler LowPriorityEvent;

        internal static void Announce(LogEntry entry)
        {
            LogPriorityEventHandler handler;
            switch (entry.Priority)
            {
                case logPriority.High:
                case logPriority.Critical:
                    handler = HighPriorityEvent;
                    break;
                case logPriority.Medium:
                    handler = MediumPriorityEvent;
                    break;
                // Low, and any value outside the named priorities, goes to the low event.
                default:
                    handler = LowPriorityEvent;
                    break;
            }
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // cause a null call. A negative EventID wraps: -1 becomes 18446744073709551615.
            handler?.Invoke(entry.Priority, entry.Type, entry.Category, (UInt64)entry.EventID);
        }
    }
}
