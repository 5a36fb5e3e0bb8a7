using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DockManager;

namespace Controls
{
    /// <summary>
    /// Docking helpers of the window manager.
    /// </summary>
    public static class InfragisticsHeaderPresenterHelper
    {
        /// <summary>
        /// A content pane template that shows only the pane's content, without its header.
        /// </summary>
        public static ControlTemplate MakeHeaderlessTemplate()
        {
            var template = new ControlTemplate(typeof(ContentPane))
            {
                VisualTree = new FrameworkElementFactory(typeof(ContentPresenter))
            };
            template.Seal();
            return template;
        }

        /// <summary>
        /// The initial location a new split pane takes to end up at the given pane location.
        /// </summary>
        public static InitialPaneLocation ToInitialPaneLocation(this PaneLocation location)
        {
            switch (location)
            {
                case PaneLocation.DockedLeft:
                    return InitialPaneLocation.DockedLeft;
                case PaneLocation.DockedTop:
                    return InitialPaneLocation.DockedTop;
                case PaneLocation.DockedRight:
                    return InitialPaneLocation.DockedRight;
                case PaneLocation.DockedBottom:
                    return InitialPaneLocation.DockedBottom;
                case PaneLocation.FloatingOnly:
                    return InitialPaneLocation.FloatingOnly;
                default:
                    return InitialPaneLocation.DockableFloating;
            }
        }
    }

    /// <summary>
    /// A mobile pane that is shown in a content pane of the dock manager.
    /// </summary>
    public interface IUtilizeContentPane
    {
        ContentPane MyContentPane { get; }
    }
}
