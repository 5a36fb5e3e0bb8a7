using System;
using Infragistics.Windows.DockManager;

namespace Controls
{
    /// <summary>
    /// The view model of a pane that was added to, or activated in, the dock manager.
    /// </summary>
    public class PaneChangedEventArgs : EventArgs
    {
        public PaneChangedEventArgs(object viewModel)
        {
            ViewModel = viewModel;
        }

        public object ViewModel { get; private set; }
    }

    /// <summary>
    /// A dock manager that tells its listeners when the window manager adds or activates a pane.
    /// </summary>
    public class NewPaneNotifyingXamDockManager : XamDockManager
    {
        public event EventHandler<PaneChangedEventArgs> NewPane;

        public event EventHandler<PaneChangedEventArgs> PaneActivated;

        public void FireNewPaneEvent(object viewModel)
        {
            NewPane?.Invoke(this, new PaneChangedEventArgs(viewModel));
        }

        public void FirePaneActivatedEvent(object viewModel)
        {
            PaneActivated?.Invoke(this, new PaneChangedEventArgs(viewModel));
        }
    }
}
