namespace PMShell
{
    using System;
    using System.Windows;
    using Foundation.Interfaces;

    /// <summary>
    /// The window remote the common remote factory hands out: activating it shows its view model's
    /// window (again, if it was hidden); deactivating it makes the window disappear in the way the
    /// view model asked for, or leaves it where it is.
    /// </summary>
    public class CommonRemote : IWindowRemote
    {
        private readonly Func<IWindowViewModel> _viewModelFactory;
        private readonly WaysToDisappear _preferredWayToClose;
        private readonly IWindowGovernor _windowGovernor;

        public CommonRemote(Func<IWindowViewModel> viewModelFactory, WaysToDisappear preferredWayToClose, IWindowGovernor windowGovernor)
        {
            _viewModelFactory = viewModelFactory;
            _preferredWayToClose = preferredWayToClose;
            _windowGovernor = windowGovernor;
        }

        public void Activate(bool undoable)
        {
            var viewModel = _viewModelFactory();
            var pane = _windowGovernor.Find(viewModel);
            if (pane != null)
            {
                pane.Visibility = Visibility.Visible;
            }
            else
            {
                _windowGovernor.Show(viewModel);
            }
        }

        public void Deactivate(bool undoable)
        {
            var viewModel = _viewModelFactory();
            if (_windowGovernor.Find(viewModel) == null)
            {
                return;
            }
            switch (_preferredWayToClose)
            {
                case WaysToDisappear.Close:
                case WaysToDisappear.X:
                case WaysToDisappear.Both:
                    _windowGovernor.Close(viewModel);
                    break;
                case WaysToDisappear.Collapse:
                case WaysToDisappear.Hidden:
                    _windowGovernor.Hide(viewModel);
                    break;
            }
        }
    }
}
