/*
 * Shows log entries in a details ListView, newest at the top. ShowEntries rebuilds all rows by
 * walking the given list backwards, and AddEntry puts a single entry at row 0. The presenter is
 * created when the handle is, refreshes the list then, and is disposed with the control. Every
 * list change goes through RunOnUiThread, so calls from other threads are marshalled to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EventLog.Interfaces;

namespace EventLog
{
    /// <summary>
    /// The event log viewer's list: one row per entry, newest first. It makes its own presenter
    /// when shown without one.
    /// </summary>
    public class EventLogII : UserControl, IEventLogView
    {
        private readonly ListView _list;
        private EventLogPresenter _logPresenter;

        public EventLogII()
        {
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
            foreach (var column in new[] { "Date/Time", "Node", "Type", "Category", "Priority", "Event", "Details" })
            {
                // The Details column gets 400 pixels for its long text; the six other columns get
                // 100 each.
                _list.Columns.Add(column, column == "Details" ? 400 : 100);
            }
            Controls.Add(_list);
        }

        public EventLogPresenter LogPresenter
        {
            get { return _logPresenter; }
            set
            {
                _logPresenter = value;
                // Without a handle the refresh waits, because OnHandleCreated refreshes whatever
                // presenter is set by then.
                if (_logPresenter != null && IsHandleCreated)
                {
                    _logPresenter.Refresh();
                }
            }
        }

        public void ApplyUserEventFilter(bool apply)
        {
            if (_logPresenter != null)
            {
                _logPresenter.ApplyUserFilter = apply;
            }
        }

        public void ShowEntries(IList<LogEntry> entries)
        {
            RunOnUiThread(() =>
            {
                // BeginUpdate and EndUpdate hold off repainting while every row is replaced.
                _list.BeginUpdate();
                _list.Items.Clear();
                // Walking backwards puts the list's last entry at the top: entries A, B, C become
                // rows C, B, A.
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    _list.Items.Add(RowOf(entries[i]));
                }
                _list.EndUpdate();
            });
        }

        public void AddEntry(LogEntry entry)
        {
            RunOnUiThread(() => _list.Items.Insert(0, RowOf(entry)));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A presenter assigned before the handle existed is kept; otherwise the control makes
            // its own, which subscribes to the log's new entries.
            if (_logPresenter == null)
            {
                _logPresenter = new EventLogPresenter(this);
            }
            _logPresenter.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _logPresenter != null)
            {
                _logPresenter.Dispose();
                _logPresenter = null;
            }
            base.Dispose(disposing);
        }

        private static ListViewItem RowOf(LogEntry entry)
        {
            return new ListViewItem(new[]
            {
                entry.DateTime.ToString("G"), entry.Node.ToString(), NameOf(entry.Type), NameOf(entry.Category),
                NameOf(entry.Priority), entry.EventName, entry.EventDetail
            });
        }

        /// <summary>
        /// The first name declared for the value: the log enums give one value several names.
        /// </summary>
        private static string NameOf(Enum value)
        {
            // Reflects over all the enum's static fields on every call, which happens three times
            // per row.
            var field = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.GetValue(null).Equals(value));
            // A number outside the enum matches no field, so ToString gives its digits.
            return field != null ? field.Name : value.ToString();
        }

        private void RunOnUiThread(Action action)
        {
            // A disposed control has no list to change, and BeginInvoke on it would throw.
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                // BeginInvoke queues the action without waiting, so the caller returns before the
                // rows change.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
