using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;

namespace EventLog
{
    /// <summary>
    /// The log's preferences, set by the options pages: Disable stops the log taking entries;
    /// with GrowthType ClearOld the oldest entries move to the archive once there are more than
    /// MaxSize, with Continuous the log keeps them all.
    /// </summary>
    public static partial class TeltaNexLog
    {
        public static ILogPrefs Preferences { get; set; }

        private static readonly List<LogEntry> _archivedEntries = new List<LogEntry>();

        /// <summary>
        /// A copy of the entries the log let go of, oldest first.
        /// </summary>
        public static List<LogEntry> ArchivedEntries
        {
            get { lock (_sync) { return new List<LogEntry>(_archivedEntries); } }
        }

        static partial void OnLogging(LogEntry entry, ref bool keep)
        {
            if (Preferences != null && Preferences.Disable)
            {
                keep = false;
            }
        }

        static partial void OnAdded(List<LogEntry> entries)
        {
            if (Preferences != null && Preferences.GrowthType == eLogGrowthType.ClearOld)
            {
                while ((ulong)entries.Count > Preferences.MaxSize)
                {
                    _archivedEntries.Add(entries[0]);
                    entries.RemoveAt(0);
                }
            }
        }
    }
}
