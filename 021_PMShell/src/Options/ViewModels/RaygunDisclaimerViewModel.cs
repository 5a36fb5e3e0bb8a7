/*
 * View model for a floating dialog where the user turns crash reporting on or off. The constructor
 * checks and stores its three dependencies, then Initialize sets the title, builds the window
 * remote from the crash reporter's BuildDialog with a close button as the way to dismiss it, and
 * syncs the checkbox. AllowCrashReporting has no local copy: it reads and writes the preferences
 * object directly, so the view always reflects the stored setting. The detail link shows a fixed
 * sample report, and the close action goes through the screen's TryClose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Utilities;

namespace PMShell.Options.ViewModels
{
    /// <summary>
    /// An example ViewModel to sit alongside the RaygunDisclaimerView.
    /// </summary>
    [UseView("PMShell.Options.Views.RaygunDisclaimerView", true)]
    public class RaygunDisclaimerViewModel : Screen, Foundation.Interfaces.IExampleScreenViewModel, PMShell.Interfaces.IRaygunDisclaimerViewModel
    {
        #region Private Consts
        /// <summary>
        /// Fixed sample text shown as-is by OnDetailClicked. It is not built from this machine's
        /// data.
        /// </summary>
        private const string RaygunExampleReport = "\r\n'MachineName': 'MyComputer',\r\n'Version': '1.50.0.221',\r\n'Error': {\r\n    'Data': [\r\n        {\r\n            'Key': {}\r\n        }\r\n    ],\r\n        <Stack Trace> \r\n    ]\r\n},\r\n'Environment': {\r\n    'ProcessorCount': 0,\r\n    'OSVersion': '6.1.7601.65536',\r\n    'WindowBoundsWidth': 1200,\r\n    'WindowBoundsHeight': 3840,\r\n    'Cpu': 'Intel(R) Core(TM) i7-3840QM CPU @ 2.80GHz',\r\n    'Architecture': 'AMD64',\r\n    'TotalVirtualMemory': 8388607,\r\n    'AvailableVirtualMemory': 8387318,\r\n    'DiskSpaceFree': [\r\n        118.65185928344727\r\n    ],\r\n    'TotalPhysicalMemory': 7826,\r\n    'AvailablePhysicalMemory': 4474,\r\n    'UtcOffset': -6,\r\n    'Locale': 'English (United States)'\r\n},\r\n'Client': {\r\n    'Name': 'Raygun4Net',\r\n    'Version': '2.0.0.0',\r\n    'ClientUrl': 'https://github.com/MindscapeHQ/raygun4net'\r\n},\r\n'Tags': [\r\n    'UNHANDLED'\r\n]";
        #endregion
        
        private readonly IGeneralSettingsPreferences _preferences;
        private readonly ICommonRemoteFactory _commonRemoteFactory;
        private readonly PMShell.Interfaces.ICrashReporterOption _crashReporter;
        
        public RaygunDisclaimerViewModel(ICommonRemoteFactory commonRemoteFactory,
                                PMShell.Interfaces.ICrashReporterOption crashReporter,
                                IGeneralSettingsPreferences preferences)
        {
            Foundation.GuardClause.Confirm("RaygunDisclaimerViewModel constructor.", new object[] { preferences, crashReporter, commonRemoteFactory });

            _preferences = preferences;
            _commonRemoteFactory = commonRemoteFactory;
            _crashReporter = crashReporter;
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Initialize()
        {
            DisplayName = "Talvitra Crash Reporting Disclaimer";
            // Initialize needs the injected fields, so it must run after they are assigned in the
            // constructor.
            Remote = _commonRemoteFactory.CreateRemote(_crashReporter.BuildDialog, WaysToDisappear.CloseButton);
            // Assigns the preference its own value; the real effect is the change notification the
            // setter raises.
            AllowCrashReporting = _preferences.AllowCrashReporting;
        }

        #region Helper Methods

        /// <summary>
        /// Gets the color of the background.
        /// </summary>
        /// <value>The color of the background.</value>
        public System.Windows.Media.Brush BackgroundColor { get { return CustomBrushes.DarkBackground; } }

        /// <summary>
        /// Called when the [detail clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        public void OnDetailClicked(object sender, MouseEventArgs args)
        {
            // The message box has only OK, so its result is not used.
            var popupResponce = WPFMessageBox.Show("Example Crash Report", RaygunExampleReport, WPFMessageBoxButtons.OK, WPFMessageBoxImage.None);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [allow crash reporting].
        /// </summary>
        public bool AllowCrashReporting
        {
            get { return _preferences.AllowCrashReporting; }
            set
            {
                // Writes straight to the shared preferences, so the change takes effect without a
                // separate save step in this class.
                _preferences.AllowCrashReporting = value;
                NotifyOfPropertyChange(() => AllowCrashReporting);
            }
        }

        /// <summary>
        /// Called when the [Close button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        public void OnCloseClicked(object sender, MouseEventArgs args)
        {
            // Caliburn.Micro's Screen.TryClose asks the conductor or window to close this screen.
            TryClose();
        }

        public IWindowRemote Remote { get; private set; }

        #region IScreenViewModel implementation

        public DockManagerSettings DefaultDisplaySettings
        {
            // Opens the dialog as a floating pane.
            get { return new DockManagerSettings(true, Infragistics.Windows.DockManager.PaneLocation.Floating, false, false, false, true, false, false, null); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.First; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            // No element key is associated with this dialog.
            get { return null; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return true; }
        }
        #endregion IScreenViewModel implementation

        #endregion Properties
    }
}
