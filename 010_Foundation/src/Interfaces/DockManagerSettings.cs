using System.Windows;
using Infragistics.Windows.DockManager;

namespace Foundation.Interfaces
{
    /// <summary>
    /// How the window manager shows a window in the dock manager: where it goes first, whether it
    /// is selected, and what the user may do with its pane.
    /// </summary>
    public class DockManagerSettings
    {
        public DockManagerSettings(bool selectWhenShown, PaneLocation initialLocation = PaneLocation.Document,
            bool shouldDisplayHeader = true, bool allowClose = true, bool allowDocking = true, bool allowFloating = true,
            bool allowInDocumentHost = true, bool keepInContentPaneEvenIfFloatingWinform = false, Size? defaultFloatingSize = null)
        {
            SelectWhenShown = selectWhenShown;
            InitialLocation = initialLocation;
            ShouldDisplayHeader = shouldDisplayHeader;
            AllowClose = allowClose;
            AllowDocking = allowDocking;
            AllowFloating = allowFloating;
            AllowInDocumentHost = allowInDocumentHost;
            KeepInContentPaneEvenIfFloatingWinform = keepInContentPaneEvenIfFloatingWinform;
            DefaultFloatingSize = defaultFloatingSize;
        }

        public bool SelectWhenShown { get; private set; }
        public PaneLocation InitialLocation { get; private set; }
        public bool ShouldDisplayHeader { get; private set; }
        public bool AllowClose { get; private set; }
        public bool AllowDocking { get; private set; }
        public bool AllowFloating { get; private set; }
        public bool AllowInDocumentHost { get; private set; }
        /// <summary>
        /// A floating WinForms view stays in a content pane instead of a window of its own.
        /// </summary>
        public bool KeepInContentPaneEvenIfFloatingWinform { get; private set; }
        public Size? DefaultFloatingSize { get; private set; }
    }
}
