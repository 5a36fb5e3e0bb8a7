/*
 * Declares a dockable content pane with a display name. It can be brought into view, has flags for
 * allowing unpinning and closing, and reports whether it is the active document.
 */
using Caliburn.Micro;
using Infragistics.Windows.DockManager;

namespace Foundation.Interfaces
{
    public interface IContentPane : IMobilePane, IHaveDisplayName
    {
        void BringIntoView();

        bool AllowUnpinning { get; set; }        
        bool AllowClose { get; set; }
        bool IsActiveDocument { get; }
    }
}
