using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Finds the docked or floating pane whose form has a given FormId, through the window governor
    /// handed in when the start-up dependencies are built.
    /// </summary>
    public class PaneFinder : IPaneFinder
    {
        private static IWindowGovernor _windowGovernor;

        public PaneFinder(IWindowGovernor windowGovernor)
        {
            _windowGovernor = windowGovernor;
        }

        public static bool IsPaneActive(FormId formId)
        {
            return GetPaneIfActive(formId) != null;
        }

        public static IMobilePane GetPaneIfActive(FormId formId)
        {
            return _windowGovernor == null ? null : _windowGovernor.FindFirst(viewModel => viewModel is IFormPane && formId.Equals(((IFormPane)viewModel).FormId));
        }
    }
}
