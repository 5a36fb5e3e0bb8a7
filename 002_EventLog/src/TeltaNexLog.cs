using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Foundation.Errors;

namespace EventLog
{
    /// <summary>
    /// The program's event log. It keeps the entries in memory, in the order they came, announces
    /// each one (EventLogReader by priority, EntryAdded for the viewer) and, while MsgBoxOut is
    /// set, shows it in a message box too. The preferences (TeltaNexLog.Preferences.cs) decide
    /// whether entries are kept and how far the log grows.
    /// </summary>
    public static partial class TeltaNexLog
    {
        /// <summary>
        /// Longest event text a device is asked to send when the log subscribes to its events.
        /// </summary>
        public const int MaxMessageLength = 1024;

        private static readonly object _sync = new object();
        private static readonly List<LogEntry> _entries = new List<LogEntry>();

        public static bool MsgBoxOut { get; set; }

        /// <summary>
        /// This program's own address on the device network.
        /// </summary>
        public static ushort SystemArchitectAddress { get; set; }

        public static event Action<LogEntry> EntryAdded;

        /// <summary>
        /// A copy of the entries kept, oldest first.
        /// </summary>
        public static List<LogEntry> Entries
        {
            get { lock (_sync) { return new List<LogEntry>(_entries); } }
        }

        public static void Clear()
        {
            lock (_sync)
            {
                _entries.Clear();
            }
        }

        public static void Log(ushort node, logType type, logCategory category, logPriority priority, DateTime dateTime, string eventName, string eventDetail)
        {
            Log(new LogEntry(node, type, category, priority, dateTime, eventName, eventDetail));
        }

        public static void Log(ushort node, int eventID, logType type, logCategory category, logPriority priority, DateTime dateTime, string eventName, string eventDetail)
        {
            Log(new LogEntry(node, eventID, type, category, priority, dateTime, eventName, eventDetail));
        }

        public static void Log(ushort node, int eventID, logType type, logCategory category, logPriority priority, DateTime dateTime, string eventName, string eventDetail,
            int deviceEventCategoryID, string groupName)
        {
            Log(new LogEntry(node, eventID, type, category, priority, dateTime, eventName, eventDetail)
            {
                DeviceEventCategoryID = deviceEventCategoryID,
                GroupName = groupName
            });
        }

        /// <summary>
        /// Logs an exception as a high-priority application error named after the exception's type.
        /// </summary>
        public static void Log(Exception exception)
        {
            Log(exception, null);
        }

        public static void Log(Exception exception, string message)
        {
            string detail = dumpException(exception);
            if (!string.IsNullOrEmpty(message))
            {
                detail = message + Environment.NewLine + detail;
            }
            Log(new LogEntry(ErrorCodes.ERR_BASE_SYSTEM, logType.Exception, logCategory.Application, logPriority.High, DateTime.Now, exception.GetType().Name, detail));
        }

        public static void Log(LogEntry entry)
        {
            bool keep = true;
            OnLogging(entry, ref keep);
            if (!keep)
            {
                return;
            }

            lock (_sync)
            {
                _entries.Add(entry);
                OnAdded(_entries);
            }

            EventLogReader.Announce(entry);
            EntryAdded?.Invoke(entry);

            if (MsgBoxOut)
            {
                MessageBox.Show(entry.EventDetail, entry.EventName);
            }
        }

        /// <summary>
        /// The message, type and stack trace of an exception and of each inner exception.
        /// </summary>
        public static string dumpException(Exception exception)
        {
            var sb = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine("Inner exception:");
                }
                sb.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                if (ex.StackTrace != null)
                {
                    sb.AppendLine(ex.StackTrace);
                }
            }
            return sb.ToString();
        }

        static partial void OnLogging(LogEntry entry, ref bool keep);

        static partial void OnAdded(List<LogEntry> entries);
    }
}
