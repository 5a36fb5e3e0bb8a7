/*
 * Options page for how device panels are displayed and whether they are recycled. Values are read
 * from the preferences when the view loads, not at construction. Setting DeviceNormal or
 * DeviceBasic to true writes the matching form type both to the preferences and to the
 * application-wide display mode, while setting either to false writes nothing. RecycleDevicePanel
 * writes every change straight to the preferences.
 */
using System.Windows;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace PMShell.Options
{
    public class WindowSettingsViewModel : ViewAware, IOptionsPage
    {
        #region Fields
        private readonly IPMSupportOptions _prefsContainer;
        private bool _deviceNormal;
        private bool _deviceBasic;
        private bool _recycleDevicePanel = false;
        /// <summary>
        /// Controls start enabled.
        /// </summary>
        private bool _isControlsEnabled = true;
        #endregion

        #region Constructor
        public WindowSettingsViewModel(IPMSupportOptions prefsContainer)
        {
            GuardClause.Confirm("WindowSettingsViewModel", new object[]{ prefsContainer });
            _prefsContainer = prefsContainer;
        }
        #endregion

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Loading happens on view load, so a view loaded again re-reads the preferences; the
            // setters' equality checks skip values that have not changed.
            Initialize();
        }

        #region Properties
        
        public bool DeviceNormal
        {
            get { return _deviceNormal; }
            set
            {
                // Equal values return early, so reapplying the same mode raises no notification
                // and writes nothing.
                if (_deviceNormal == value) return;
                _deviceNormal = value;
                if (_deviceNormal)
                {
                    _prefsContainer.Prefs.DevicePanel_DefaultMode = FormTypes.DEVICE_PANEL;
                    TeltaNexApplication.DeviceFormDisplayMode = FormTypes.DEVICE_PANEL;
                }
                NotifyOfPropertyChange(() => DeviceNormal);
            }
        }
        public bool DeviceBasic
        {
            get { return _deviceBasic; }
            set
            {
                if (_deviceBasic == value) return;
                _deviceBasic = value;
                if (_deviceBasic)
                {
                    _prefsContainer.Prefs.DevicePanel_DefaultMode = FormTypes.BASIC_DEVICE_PANEL;
                    TeltaNexApplication.DeviceFormDisplayMode = FormTypes.BASIC_DEVICE_PANEL;
                }
                NotifyOfPropertyChange(() => DeviceBasic);
            }
        }
        
        public bool RecycleDevicePanel
        {
            get { return _recycleDevicePanel; }
            set
            {
                // Because the field starts false, loading a false preference returns here without
                // writing to the preferences.
                if (_recycleDevicePanel == value) return;
                _recycleDevicePanel = value;
                _prefsContainer.Prefs.RecycleDevicePanel = _recycleDevicePanel;
                NotifyOfPropertyChange(() => RecycleDevicePanel);
            }
        }

        public bool IsControlsEnabled
        {
            get { return _isControlsEnabled; }
            set
            {
                if (_isControlsEnabled == value) return;
                _isControlsEnabled = value;
                NotifyOfPropertyChange(() => IsControlsEnabled);
            }
        }
        #endregion

        #region Helper Methods

        private void Initialize()
        {
            // Any mode other than DEVICE_PANEL is shown as basic. Going through the setters also
            // pushes the stored mode into TeltaNexApplication.DeviceFormDisplayMode.
            if (_prefsContainer.Prefs.DevicePanel_DefaultMode == FormTypes.DEVICE_PANEL)
            {
                DeviceNormal = true;
            }
            else
            {
                DeviceBasic = true;
            }
            RecycleDevicePanel = _prefsContainer.Prefs.RecycleDevicePanel;
        }
        #endregion
    }
}
