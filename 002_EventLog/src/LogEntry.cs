/*
 * A plain data holder for one log event. The parameterless constructor stamps the current time and
 * empty texts; the full constructors take every field as given, without checking names or details
 * for null.
 */
using System;

namespace EventLog
{
    /// <summary>
    /// One event of the log: where it came from (node address), what and when.
    /// </summary>
    public class LogEntry
    {
        public LogEntry()
        {
            // DateTime.Now gives local time, not UTC.
            DateTime = DateTime.Now;
            EventName = string.Empty;
            EventDetail = string.Empty;
        }

        /// <summary>
        /// An entry made without an ID gets 0.
        /// </summary>
        public LogEntry(ushort node, logType type, logCategory category, logPriority priority, DateTime dateTime, string eventName, string eventDetail)
            : this(node, 0, type, category, priority, dateTime, eventName, eventDetail)
        {
        }

        public LogEntry(ushort node, int eventID, logType type, logCategory category, logPriority priority, DateTime dateTime, string eventName, string eventDetail)
        {
            Node = node;
            EventID = eventID;
            Type = type;
            Category = category;
            Priority = priority;
            DateTime = dateTime;
            EventName = eventName;
            EventDetail = eventDetail;
        }

        public ushort Node { get; set; }

        public int EventID { get; set; }

        public logType Type { get; set; }

        public logCategory Category { get; set; }

        public logPriority Priority { get; set; }

        public DateTime DateTime { get; set; }

        public string EventName { get; set; }

        public string EventDetail { get; set; }

        /// <summary>
        /// No constructor sets DeviceEventCategoryID or GroupName, so they stay 0 and null unless
        /// assigned.
        /// </summary>
        public int DeviceEventCategoryID { get; set; }

        public string GroupName { get; set; }
    }
}
