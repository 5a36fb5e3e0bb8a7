using System;
using System.Collections.Generic;
using EventLog.Interfaces;

namespace EventLog
{
    /// <summary>
    /// Hands the log's entries to a view: all of them when attached, then each new one as the log
    /// takes it. While the user filter is applied, only the entries it accepts are shown.
    /// </summary>
    public class EventLogPresenter : IDisposable
    {
        private readonly IEventLogView _view;
        private bool _applyUserFilter;

        public EventLogPresenter(IEventLogView view)
        {
            _view = view;
            TeltaNexLog.EntryAdded += OnEntryAdded;
        }

        /// <summary>
        /// The current user's choice of entries; null accepts every entry.
        /// </summary>
        public Predicate<LogEntry> UserFilter { get; set; }

        public bool ApplyUserFilter
        {
            get { return _applyUserFilter; }
            set
            {
                _applyUserFilter = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            _view.ShowEntries(TeltaNexLog.Entries.FindAll(Shows));
        }

        public void Dispose()
        {
            TeltaNexLog.EntryAdded -= OnEntryAdded;
        }

        private bool Shows(LogEntry entry)
        {
            return !_applyUserFilter || UserFilter == null || UserFilter(entry);
        }

        private void OnEntryAdded(LogEntry entry)
        {
            if (Shows(entry))
            {
                _view.AddEntry(entry);
            }
        }
    }
}
