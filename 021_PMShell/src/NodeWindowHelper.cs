namespace PMShell
{
    using System.Linq;
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// The window manager's node window service: closes the panes of a device's forms, refreshes
    /// the open panels, and finds a form's pane through the pane finder.
    /// </summary>
    public class NodeWindowHelper : INodeWindowHelper
    {
        private readonly IWindowGovernor _windowGovernor;

        public NodeWindowHelper(IWindowGovernor windowGovernor)
        {
            _windowGovernor = windowGovernor;
        }

        public void CloseFormsAssociatedWithDevice(IAddressableDevice device)
        {
            foreach (var pane in _windowGovernor.FindAllWindowViewModels(viewModel => viewModel is IFormPane && ((IFormPane)viewModel).FormId != null
                                                                                         && ((IFormPane)viewModel).FormId.node == device.Address).OfType<IFormPane>().ToList())
            {
                pane.Close();
            }
        }

        public void UpdateDevicePanels()
        {
            foreach (var panel in _windowGovernor.FindAllWindowViewModels(viewModel => viewModel is IUpdatePanel).OfType<IUpdatePanel>().ToList())
            {
                panel.UpdatePanels();
            }
        }

        public IMobilePane FindPaneWithFormId(FormId formToFind)
        {
            return PaneFinder.GetPaneIfActive(formToFind);
        }
    }
}
