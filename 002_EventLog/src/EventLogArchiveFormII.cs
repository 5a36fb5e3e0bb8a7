using System;
using System.Drawing;
using System.Windows.Forms;

namespace EventLog
{
    /// <summary>
    /// Shows the entries the event log has archived, as they stand each time it is shown.
    /// </summary>
    public class EventLogArchiveFormII : Form
    {
        private readonly EventLogII _logView;

        public EventLogArchiveFormII()
        {
            Text = "Event Log Archive";
            Size = new Size(1060, 700);
            StartPosition = FormStartPosition.CenterParent;
            _logView = new EventLogII { Dock = DockStyle.Fill };
            Controls.Add(_logView);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _logView.ShowEntries(TeltaNexLog.ArchivedEntries);
        }
    }
}
