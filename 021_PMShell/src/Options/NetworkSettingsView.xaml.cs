/*
 * Edits network preferences: this application's HiQnet address, the meter subscription rate and
 * which address set device matching preserves. Each setter validates its value, writes it straight
 * into the preferences container and, unless Initialize is loading values, reports a configuration
 * change. A new HiQnet address also disables networking and flags a restart. The _initializing
 * flag, held for the duration of Initialize, is what separates loading from user edits.
 */
using PMComponents.Controls;
using Foundation;
using Foundation.Interfaces;
using System.Windows.Input;
using Caliburn.Micro;
using Utilities;

namespace PMShell.Options
{
    public class NetworkSettingsViewModel : ViewAware, IOptionsPage
    {
        private readonly IPMSupportOptions _prefsContainer;
        private ushort _hiQnetAddress;
        private int _meterRateTracker;
        private bool _matchingPreservesVenueHiQnetAddress;
        private bool _matchingPreservesOnlineHiQnetAddress;
        /// <summary>
        /// True only inside Initialize; setters check it so that loading values from preferences is
        /// not treated as a user change.
        /// </summary>
        private bool _initializing;
        private bool _changeNotice = false;
        private bool _isControlsEnabled = true;

        public NetworkSettingsViewModel(IPMSupportOptions prefsContainer)
        {
            GuardClause.Confirm("NetworkSettingsViewModel", prefsContainer);
            _prefsContainer = prefsContainer;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            Initialize();
        }

        public ushort HiQnetAddress
        {
            get
            {
                return _hiQnetAddress;
            }
            set
            {
                if (_hiQnetAddress == value) return;

                // The ushort type already limits the value to 0-65535, so this check rejects only
                // 65535 (0xFFFF). That value shows an error and leaves both the field and
                // preferences unchanged.
                if (value <= 0xFFFE)
                {
                    _hiQnetAddress = value;

                    if (!_initializing)
                    {
                        // A user edit flags the restart notice and disables networking before the
                        // new address is stored.
                        ChangeOnRestart = true;
                        DisableNetworking();
                        _prefsContainer.Prefs.AppIQNetAddrInfo = _hiQnetAddress;
                    }

                    NotifyOfPropertyChange(() => HiQnetAddress);
                }
                else
                {
                    WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, "The value " + value + " is invalid.  Must be between 0-65534.",
                        WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                }
            }
        }

        public int MeterRateTracker
        {
            get
            {
                return _meterRateTracker;
            }
            set
            {
                if (_meterRateTracker == value)
                    return;

                // Out-of-range values such as 40 or 600 are dropped without any message, and the
                // field keeps its old value.
                if ((value >= 50) && (value <= 500))
                {
                    _meterRateTracker = value;
                    _prefsContainer.Prefs.MeterSubscriptionRate = _meterRateTracker;
                    NotifyOfPropertyChange(() => MeterRateTracker);
                }

                // This sits outside the range check, so a rejected value still reports a
                // configuration change.
                if (!_initializing)
                    _prefsContainer.NetworkConfigChanged(this);
            }
        }

        public bool MatchingPreservesVenueHiQnetAddress
        {
            get
            {
                return _matchingPreservesVenueHiQnetAddress;
            }
            set
            {
                if (_matchingPreservesVenueHiQnetAddress == value)
                    return;

                // The two matching options are kept opposite. Only one preferences flag stores the
                // choice, and it is true for venue addresses.
                _matchingPreservesVenueHiQnetAddress = value;
                _matchingPreservesOnlineHiQnetAddress = !value;

                _prefsContainer.PMPrefs.MatchDevicesUsesVenueNodeAddresses = value;

                NotifyOfPropertyChange(() => MatchingPreservesVenueHiQnetAddress);

                if (!_initializing)
                    _prefsContainer.NetworkConfigChanged(this);
            }
        }

        public bool MatchingPreservesOnlineHiQnetAddress
        {
            get
            {
                return _matchingPreservesOnlineHiQnetAddress;
            }
            set
            {
                if (_matchingPreservesOnlineHiQnetAddress == value)
                    return;

                _matchingPreservesOnlineHiQnetAddress = value;
                _matchingPreservesVenueHiQnetAddress = !value;

                // Stored inverted, because the preferences flag records the venue choice.
                _prefsContainer.PMPrefs.MatchDevicesUsesVenueNodeAddresses = !value;

                NotifyOfPropertyChange(() => MatchingPreservesOnlineHiQnetAddress);

                if (!_initializing)
                    _prefsContainer.NetworkConfigChanged(this);
            }
        }

        public bool ChangeOnRestart
        {
            get
            {
                return _changeNotice;
            }
            set
            {
                // There is no equality check, so every assignment raises a change notification.
                _changeNotice = value;
                NotifyOfPropertyChange(() => ChangeOnRestart);
            }
        }

        public void DisableNetworking()
        {
            _prefsContainer.DisableNetworking();
        }

        private void Initialize()
        {
            _initializing = true;

            try
            {
                this.HiQnetAddress = _prefsContainer.Prefs.AppIQNetAddrInfo;
                this.MeterRateTracker = _prefsContainer.Prefs.MeterSubscriptionRate;
                MatchingPreservesVenueHiQnetAddress = _prefsContainer.PMPrefs.MatchDevicesUsesVenueNodeAddresses;
                // This line is needed when the flag is false. Both fields start false, so
                // assigning false to the venue property returns early, and only this line sets
                // online true, venue false and writes the flag. When the flag is true, the
                // previous line already sets online to false, so this one returns early.
                MatchingPreservesOnlineHiQnetAddress = !_prefsContainer.PMPrefs.MatchDevicesUsesVenueNodeAddresses;
            }
            finally
            {
                // The flag is reset even if a setter throws; otherwise later user edits would
                // never report a change.
                _initializing = false;
            }
        }

        public bool IsControlsEnabled
        {
            get
            {
                return _isControlsEnabled;
            }
            set
            {
                if (_isControlsEnabled == value) return;

                _isControlsEnabled = value;
                NotifyOfPropertyChange(() => IsControlsEnabled);
            }
        }

        public void HiQnetAddress_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            // Opens the on-screen integer keypad for the clicked control.
            OnScreenKeypad.IntegerKeypad(source, false);
        }

        public void MeterRateTracker_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            // Opens the same integer keypad as the HiQnet address field, with the same arguments.
            OnScreenKeypad.IntegerKeypad(source, false);
        }
    }
}
