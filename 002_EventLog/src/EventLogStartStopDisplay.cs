using Foundation.Interfaces;

namespace EventLog
{
    /// <summary>
    /// Sets the event log viewer going when the program starts, so it gathers entries from the
    /// start, and shows it on request.
    /// </summary>
    public class EventLogStartStopDisplay : IDisplayEventLog
    {
        public void Start()
        {
            TeltaNexEventLogViewer viewer = TeltaNexEventLogViewer.Instance;
            if (!viewer.IsinitializeCalled)
                viewer.Initialize();
        }

        public void Stop()
        {
        }

        public void Display(IWindowGovernor windowGovernor)
        {
            Start();
            windowGovernor.Show(TeltaNexEventLogViewer.Instance);
        }
    }
}
