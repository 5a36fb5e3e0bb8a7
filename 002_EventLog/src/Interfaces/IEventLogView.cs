using System.Collections.Generic;

namespace EventLog.Interfaces
{
    /// <summary>
    /// A view of the log's entries, filled by its EventLogPresenter.
    /// </summary>
    public interface IEventLogView
    {
        EventLogPresenter LogPresenter { get; set; }

        void ShowEntries(IList<LogEntry> entries);

        void AddEntry(LogEntry entry);
    }
}
