#region Using statements

using System;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using EventLog;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

#endregion

namespace PMShell.Options
{
    /// <summary>
    /// View model for the options dialog.
    /// </summary>
    public class OptionsDialogViewModel : Screen, IOptionsDialog
    {
        #region Attributes

        #region Constuctors

        public OptionsDialogViewModel(IPMSupportOptions prefsContainer, IPreferencesSettingsFactory settingsFactory, IEventAggregator events)
        {
            GuardClause.Confirm("OptionsDialogViewModel", new object[] { prefsContainer, settingsFactory, events });
            DisplayName = "Application Options";
            _prefsContainer = prefsContainer;
            _settingsFactory = settingsFactory;
            _events = events;
            _okClicked = false;
        }

        #endregion

        #region View Model Events

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            Initialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // A guard so that cancel logic runs at most once; AcceptUserPreferences and
            // CancelPreferencesChanges set _closed before calling TryClose, which deactivates the
            // screen again.
            if (!_closed)
            {
                _closed = true;
                if (!_okClicked)
                {
                    CancelPreferencesChanges();
                }
            }
            base.OnDeactivate(close);
        }

        #endregion

        #region Properties for IViewModel Implementation

        public IOptionsPage CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    NotifyOfPropertyChange(() => CurrentPage);
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the options is the startup page.
        /// </summary>
        public bool StartupPage
        {
            get { return _startupPage; }
            set { _startupPage = value; }
        }

        /// <summary>
        /// Flag indicating whether the options is the NetConnection page.
        /// </summary>
        public bool NetworkConnectivityPage
        {
            get { return _networkConnectivityPage; }
            set { _networkConnectivityPage = value; }
        }

        /// <summary>
        /// Property for the current session; the options dialog has none.
        /// </summary>
        public ISession CurrentSession { get { return null; } }
        #endregion

        #endregion

        #region Methods

        #region IViewModel Implementation

        /// <summary>
        /// Always returns true, so every page is always enabled.
        /// </summary>
        private bool CanDoGuiFunction(GuiFunctionIndexes index)
        {
            return true;
        }

        /// <summary>
        /// This method will check the General settings to see if the
        /// state of the control (unchecking the box not to display on
        /// startup) needs to be updated.
        /// </summary>
        public void DoGeneralSettingsCheck()
        {
            if (CurrentPage != null && CurrentPage is GeneralSettingsViewModel)
            {
                CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.OptionsChange);
            }
        }

        /// <summary>
        /// This method will get and display the general settings
        /// page.
        /// </summary>
        public void DisplayGeneralSettings()
        {
            IOptionsPage page = _settingsFactory.CreateSettings(SettingsType.GeneralSettings);
            CurrentPage = page;
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.OptionsChange);
        }

        /// <summary>
        /// This method will get and display the window settings
        /// page.
        /// </summary>
        public void DisplayWindowSettings()
        {
            IOptionsPage page = _settingsFactory.CreateSettings(SettingsType.WindowSettings);
            CurrentPage = page;
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.OptionsChange);
        }        

        /// <summary>
        /// This method will get and display the network settings page.
        /// </summary>
        public void DisplayNetworkSettings()
        {
            // Created once and kept, so edits on this page survive switching to other pages and
            // back.
            if (_networkSettingsViewModel == null)
            {
                _networkSettingsViewModel = _settingsFactory.CreateSettings(SettingsType.NetworkSettings);
            }
            CurrentPage = _networkSettingsViewModel;
            // Network pages are gated by NetworkRelatedChanges rather than OptionsChange.
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.NetworkRelatedChanges);
        }

        /// <summary>
        /// This method will get and display the network connectivity page.
        /// </summary>
        public void DisplayNetworkConnectivity()
        {
            DisplayNetworkConnectivity(false);      
        }

        /// <summary>
        /// This method will get and display the network connectivity page.
        /// </summary>
        public void DisplayNetworkConnectivity(bool jumpToAddNIC)
        {
            // Created once and reused for the whole dialog, like the network settings page, so
            // its state survives switching to other pages and back.
            _networkConnectivityViewModel = _networkConnectivityViewModel ?? _settingsFactory.CreateSettings(SettingsType.NetworkConnectivity);            
            CurrentPage = _networkConnectivityViewModel;
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.NetworkRelatedChanges);
            // Jumping to add an adapter only happens when the page's controls are enabled.
            if (CurrentPage.IsControlsEnabled && jumpToAddNIC)
            {
                // AddConnection is queued on the dispatcher instead of being called directly, so
                // it runs after the page has been set as CurrentPage.
                var networkConnectivityViewModel = _networkConnectivityViewModel as NetworkConnectivityViewModel;
                if (networkConnectivityViewModel != null)
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                        new VoidFunctionDelegate(networkConnectivityViewModel.AddConnection));
            }
        }

        /// <summary>
        /// This method will get and display the event log page.
        /// </summary>
        public void DisplayEventLog()
        {
            IOptionsPage page = _settingsFactory.CreateSettings(SettingsType.EventLog);
            CurrentPage = page;
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.EventLogRelatedChanges);
        }

        public void DisplayEventLogMessaging()
        {
            _eventLogMessagingViewModel = _settingsFactory.CreateSettings(SettingsType.EventLogMessaging);
            CurrentPage = _eventLogMessagingViewModel;
            CurrentPage.IsControlsEnabled = CanDoGuiFunction(GuiFunctionIndexes.EventLogRelatedChanges);
        }

        /// <summary>
        /// This method will accept the user preferences.
        /// </summary>
        public void AcceptUserPreferences()
        {
            // Set before validation, because the checks can show message boxes; the flag is
            // cleared again if validation or confirmation fails so that a later close still
            // cancels.
            _okClicked = true;
            if (ValidatePages() && AreChangesConfirmed())
            {
                AcceptPreferencesHelper();
            }
            else
            {
                _okClicked = false;
                return;
            }

            //Copy the preferences to the declared preferences.
            _prefs.Copy(_prefsContainer.Prefs);
            // Copy back into the snapshot only after saving, so a later Cancel in this dialog
            // restores what was just accepted rather than the state from when the dialog opened.
            _events.Publish(new ApplicationPreferencesEvent(), null);
            _closed = true;
            TryClose();
        }

        /// <summary>
        /// This method will cancel the user preferences.
        /// </summary>
        public void CancelPreferencesChanges()
        {
            if (!_okClicked)
            {
                // Restores the snapshot taken in Initialize over the live preferences, then saves
                // and reloads so the stored copy and the in-memory copy both go back to the values
                // from before the dialog opened.
                _prefsContainer.Prefs.Copy(_prefs);
                _prefsContainer.SavePreferences();
                _prefsContainer.LoadPreferences(false);              

                // if NetworkConnectivity hasn't been 'OK', then reset it to how it was
                var networkConnectivityViewModel = _networkConnectivityViewModel as NetworkConnectivityViewModel;
                if (networkConnectivityViewModel != null)
                {
                    if (networkConnectivityViewModel.ChangedNetworkConfig)
                    {
                        _prefsContainer.NetworkConfigChanged(this);
                    }
                }                

                if (!_networkingPermanentlyDisabled)
                {
                    EnableNetworking();
                }
                _closed = true;
                TryClose();
            }
        }

        public void HelpRequested()
        {
            System.Windows.Forms.Help.ShowHelp(null, TeltaNexApplication.PerformanceManagerHelpNamespace,
                "/Overview/Application_Options/Application_Options.htm");
        }

        #endregion

        /// <summary>
        /// Helper method to accept the preference changes.
        /// </summary>
        private void AcceptPreferencesHelper()
        {
            _prefsContainer.SavePreferences();

            // Once networking is marked as permanently disabled it stays that way for the life of
            // this dialog; this only latches from false to true and is never reset.
            if (!_networkingPermanentlyDisabled)
            {
                _networkingPermanentlyDisabled = _prefsContainer.NetworkingCurrentlyDisabled;
            }

            TeltaNexLog.Preferences = (ILogPrefs)_prefsContainer.Prefs.LogPrefs;
            
            //Check for changes to Convert Q setting
            if (!(QBandwidthConversion.ConvertQtoBandwidth == _prefsContainer.Prefs.ConvertQtoBandwidth))
            {
                QBandwidthConversion.ConvertQtoBandwidth = _prefsContainer.Prefs.ConvertQtoBandwidth;
                if (QBandwidthConversion.QBandwidthCovertEvent != null)
                {
                    QBandwidthConversion.QBandwidthCovertEvent(this);
                }
            }
            //Check for changes to DataModel Version
            if (!(_prefsContainer.PMPrefs.DPDAVersion == _prefs.DPDAVersion))
            {
                if (DPDAVersionChanger.VersionChangeEvent != null)
                    DPDAVersionChanger.VersionChangeEvent();

            }

            if (!_networkingPermanentlyDisabled)
            {
                EnableNetworking();
            }
        }

        /// <summary>
        /// Helper method to initialize the options dialog view model.
        /// </summary>
        private void Initialize()
        {
            // The snapshot is a separate PMPreferences copy, so edits made through the pages on
            // the live preferences leave it untouched. Cancel and change detection both rely on
            // this.
            _prefs = new PMPreferences();
            IPMPreferences pmPrefs = _prefsContainer.PMPrefs;
            _prefs.Copy(pmPrefs);

            _okClicked = false;
            //Check the current virtual network adapter setting, and see if the user
            //expects to have seen the NetworkConnectivity page.
            //If True, it then resets OpenNetworkAdapter to False.
            if (pmPrefs.OpenNetworkAdapter && !ApplicationState.IsServer && CanDoGuiFunction(GuiFunctionIndexes.NetworkRelatedChanges))
            {
                NetworkConnectivityPage = true;
                DisplayNetworkConnectivity(true);
                NotifyOfPropertyChange(() => NetworkConnectivityPage);
                // This is cleared in the live preferences, so the flag is used up once, unless
                // Cancel later copies the snapshot (where it was still true) back over it.
                pmPrefs.OpenNetworkAdapter = false;
            }
            //If no network adapter has been chosen yet, or all adapters are specified,
            //go straight to the NetworkConnectivity page (don't set OpenNetworkAdapter).
            //Otherwise the GeneralSettings page is displayed on startup.
            else if (!ApplicationState.IsServer && CanDoGuiFunction(GuiFunctionIndexes.NetworkRelatedChanges) &&
                (IsNICListEmpty() || IsAllAdaptersSpecified()))
            {
                NetworkConnectivityPage = true;
                DisplayNetworkConnectivity(true);
                NotifyOfPropertyChange(() => NetworkConnectivityPage);
            }
            else
            {
                StartupPage = true;
                DisplayGeneralSettings();
                NotifyOfPropertyChange(() => StartupPage);
            }
        }

        private bool IsAllAdaptersSpecified()
        {            
            // "All Adapters" is recognised only when it appears in the first entry of the list.
            return (_prefsContainer.Prefs.EthernetInfo.Count > 0 &&
                _prefsContainer.Prefs.EthernetInfo[0].Contains(@"All Adapters"));
        }

        private bool IsNICListEmpty()
        {
            return (_prefsContainer.Prefs.EthernetInfo.Count == 0);
        }

        private void EnableNetworking()
        {
            // Networking is enabled only when it is not already active, so calling this again is
            // harmless.
            TelnetLog.Assert(NodeCollectionManager.Instance != null);
            if (!NodeCollectionManager.Instance.IsNetworkActive())
            {
                _prefsContainer.EnableNetworking();
            }
        }

        private bool AreChangesConfirmed()
        {
            // Both confirmations are evaluated before combining them, so the user is asked about
            // proxies and about static routes even when the first answer is Cancel.
            var isProxyChangesConfirmed = ConfirmProxyChanges();
            var isStaticRoutesChangesConfirmed = ConfirmStaticRoutesChanges();
            return isProxyChangesConfirmed && isStaticRoutesChangesConfirmed;
        }

        private bool ConfirmStaticRoutesChanges()
        {
            //need to account for the possibility of x,y being null
            if (_prefs.StaticRoutes == null)
                return true;

            // Equal counts do not mean equal lists, so the loop below also checks that each
            // original route IP still exists. A route whose IP stayed the same but whose other
            // fields changed is not detected.
            var differentCount = _prefs.StaticRoutes.Count != _prefsContainer.Prefs.StaticRoutes.Count;

            if (!differentCount)
            {
                foreach (var route in _prefs.StaticRoutes)
                {
                    if (!_prefsContainer.Prefs.StaticRoutes.Any(x => x.IP == route.IP))
                    {
                        differentCount = true;
                        break;
                    }
                }

            }
            var bret = true;
            if (differentCount)
            {
                var messageBoxResult = WPFMessageBox.Show("Static Routes", "The Static Routes have been modified. Hitting OK will overwrite the file on disk shared with the HiQnet NetSetter and Performance Manager. Do you want to proceed?", WPFMessageBoxButtons.OKCancel, WPFMessageBoxImage.Warning);
                bret = messageBoxResult == WPFMessageBoxResult.OK;
            }
            return bret;
        }


        private bool ConfirmProxyChanges()
        {
            //need to account for the possibility of x,y being null
            if (_prefs.ProxyInfo == null)
                return true;

            // The null test here cannot be true, because the guard above already returned. Counts
            // are compared first, and if they are equal every original address with port must
            // still be present in the live list.
            var differentCount = _prefs.ProxyInfo == null || _prefs.ProxyInfo.Count != _prefsContainer.Prefs.ProxyInfo.Count;

            if (!differentCount)
            {
                foreach(var proxy in _prefs.ProxyInfo)
                {
                    if (!_prefsContainer.Prefs.ProxyInfo.Any(x => x.IPAddressWithPort == proxy.IPAddressWithPort))
                    {
                        differentCount = true;
                        break;
                    }
                }

            }
            var bret = true;
            if (differentCount)
            {
                var messageBoxResult = WPFMessageBox.Show("Proxy Connections", "The Proxy Connections have been modified. Hitting OK will overwrite the file on disk shared with the HiQnet NetSetter and Performance Manager. Do you want to proceed?", WPFMessageBoxButtons.OKCancel, WPFMessageBoxImage.Warning);
                bret = messageBoxResult == WPFMessageBoxResult.OK;
            }
            return bret;
        }

        private bool ValidatePages()
        {
            bool isSuccessful = true;

            // Email settings are checked only when the messaging page was opened in this dialog;
            // only a No to one of its warnings stops the dialog from saving.
            EventLogMessagingViewModel eventLogMessagingViewModel = _eventLogMessagingViewModel as EventLogMessagingViewModel;
            if (null != eventLogMessagingViewModel)
            {
                isSuccessful = eventLogMessagingViewModel.CheckEmailSettings(_prefsContainer) != WPFMessageBoxResult.No;
            }

            return isSuccessful;
        }

        #endregion

        #region Member Variables

        #region Constructors

        private readonly IPMSupportOptions _prefsContainer;
        private readonly IPreferencesSettingsFactory _settingsFactory;
        private readonly IEventAggregator _events;

        #endregion

        private IPMPreferences _prefs;

        //Member variable to determine if the networking has been permanently disabled.
        private bool _networkingPermanentlyDisabled;

        private bool _okClicked;

        //Member variable to determine if the screen has been closed.
        private bool _closed;

        //Member variable for the current settings page.
        private IOptionsPage _currentPage;
        private IOptionsPage _eventLogMessagingViewModel;
        private IOptionsPage _networkConnectivityViewModel;
        private IOptionsPage _networkSettingsViewModel;
        private bool _startupPage, _networkConnectivityPage;

        #endregion
    }
}
