/*
 * Shows general application preferences as bindable properties for an options page and writes each
 * change straight back into the preferences container. Values are read from the container when the
 * view loads, not in the constructor, so the backing fields hold their defaults until then. Each
 * preference-backed setter ignores an unchanged value, stores the new one, copies it into Prefs or
 * PMPrefs and then raises change notification. Two pairs of properties act as mutually exclusive
 * choices. When an ApplicationPreferencesEvent arrives, the current device-name and container-name
 * flags are republished as two VenueDisplayOptionsMessage events.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMShell.Interfaces;

namespace PMShell.Options
{
    public class GeneralSettingsViewModel : ViewAware, IOptionsPage, IHandle<ApplicationPreferencesEvent>
    {
        /// <summary>
        /// Label texts only: the preference stores the numbers 42 and 50, which are not derived
        /// from these strings.
        /// </summary>
        private const string DPDA_VERSION_4 = "Version 4";
        private const string DPDA_VERSION_5 = "Version 5";

        /// <summary>
        /// Starts equal to the fallback entry that InitDefaultRack always appends last to
        /// DefaultRackChoices.
        /// </summary>
        private string _defaultRack = "<Let PM decide>";

        private readonly IPMSupportOptions _prefsContainer;
        private readonly ICrashReporterOption _errorReporterOption;

        bool _isControlsEnabled;
        bool _showHiQnetAppWarning;
        bool _showWarnings;
        bool _loadPreviousFile;
        bool _displayBandwidthInQ;
        bool _displayBandwidthInOctaves;
        bool _dpdaVersion42;
        bool _dpdaVersion50;
        bool _showDeviceNames;
        bool _showContainerNames;
        bool _automaticZoomFitEnabled;
        bool _specifyHiQnetAddOnAutoAmp;
        IEventAggregator _event;
        bool _isMeasurementTabEnabled;

        public GeneralSettingsViewModel(IPMSupportOptions prefsContainer, ICrashReporterOption errorReporterOption, IEventAggregator events)
        {
            GuardClause.Confirm("GeneralSettingsViewModel constructor.",
                                prefsContainer, errorReporterOption, events);

            _prefsContainer = prefsContainer;
            _errorReporterOption = errorReporterOption;

            _event = events;
            // Registers this instance so the aggregator delivers ApplicationPreferencesEvent to
            // Handle; the same aggregator is used later to publish display messages.
            _event.Subscribe(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Runs on every view load, so reopening the page rereads all preferences and rebuilds
            // the rack list.
            Initialize();
        }

        private void Initialize()
        {
            ShowHiQnetAppWarning = _prefsContainer.Prefs.ShowHiQnetAppWarning;
            ShowWarnings = _prefsContainer.Prefs.ShowWarnings;
            LoadPreviousFile = _prefsContainer.Prefs.LoadVenueFileOnStartup;

            // Both flags come from the single ConvertQtoBandwidth preference, so exactly one is
            // true; for example ConvertQtoBandwidth = true gives DisplayBandwidthInQ false and
            // DisplayBandwidthInOctaves true.
            DisplayBandwidthInQ = !_prefsContainer.Prefs.ConvertQtoBandwidth;
            DisplayBandwidthInOctaves = _prefsContainer.Prefs.ConvertQtoBandwidth;

            ShowDeviceNames = _prefsContainer.PMPrefs.ShowDeviceNames;
            ShowContainerNames = _prefsContainer.PMPrefs.ShowContainerNames;
            AutomaticZoomFitEnabled = _prefsContainer.PMPrefs.AutomaticZoomFitEnabled;
            SpecifyHiQnetAddOnAutoAmp = _prefsContainer.PMPrefs.SpecifyHiQnetAddOnAutoAmp;
            IsMeasurementTabEnabled = _prefsContainer.PMPrefs.IsMeasurementTabEnabled;
            // Stored 42 sets the first flag, which also forces the second to false and writes 42
            // back; stored 50 does the reverse. Any other number changes neither flag: on a first
            // load both stay false and nothing is written.
            DPDAVersion42 = _prefsContainer.PMPrefs.DPDAVersion == 42;
            DPDAVersion50 = _prefsContainer.PMPrefs.DPDAVersion == 50;
            InitDefaultRack();
        }

        private void InitDefaultRack()
        {
            // Rebuilt on each load in a fixed order: two named entries, then every template that
            // is not a VRackTemplate (by its ToString text), then the fallback entry.
            DefaultRackChoices = new ObservableCollection<string>();
            DefaultRackChoices.Add("VRack4x3500");
            DefaultRackChoices.Add("VRack12000");
            RackTemplateManager.Instance.Templates.ForEach((templ) => {
                if (!(templ is Storage.RackBuilder.VRackTemplate))
                    DefaultRackChoices.Add(templ.ToString()); });
            DefaultRackChoices.Add("<Let PM decide>");
            string choose = _prefsContainer.PMPrefs.DefaultRack;
            // A stored name that matches no entry, including an empty one, falls back to "<Let PM
            // decide>", and assigning through DefaultRack writes that fallback into
            // PMPrefs.DefaultRack.
            if (DefaultRackChoices.Contains(choose))
                DefaultRack = choose;
            else
                DefaultRack = "<Let PM decide>";
            // Neither the private DefaultRackChoices setter nor the DefaultRack setter raises
            // notification, so both are announced here once the list and choice are set.
            NotifyOfPropertyChange(() => DefaultRackChoices);
            NotifyOfPropertyChange(() => DefaultRack);
        }

        #region IHandle handlers
        /// <summary>
        /// The message content is not read; the handler only republishes the current flags, once
        /// per option, with both flags carried in each message.
        /// </summary>
        public void Handle(ApplicationPreferencesEvent message)
        {
            PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.DEVICE_NAMES);
            PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.CONTAINER_NAMES);
        }
        #endregion

        #region Bindable Properties

        /// <summary>
        /// The only bindable flag here that is not backed by a preference; this class never sets
        /// it.
        /// </summary>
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

        /// <summary>
        /// Like the other preference-backed setters, it writes the preference before notifying, so
        /// a listener that reads the preference on the change event already sees the new value.
        /// </summary>
        public bool ShowHiQnetAppWarning
        {
            get { return _showHiQnetAppWarning; }
            set
            {
                if (_showHiQnetAppWarning == value) return;
                _showHiQnetAppWarning = value;
                _prefsContainer.Prefs.ShowHiQnetAppWarning = _showHiQnetAppWarning;
                NotifyOfPropertyChange(() => ShowHiQnetAppWarning);
            }
        }

        public bool ShowWarnings
        {
            get { return _showWarnings; }
            set
            {
                if (_showWarnings == value) return;
                _showWarnings = value;
                _prefsContainer.Prefs.ShowWarnings = _showWarnings;
                NotifyOfPropertyChange(() => ShowWarnings);
            }
        }

        public bool LoadPreviousFile
        {
            get { return _loadPreviousFile; }
            set
            {
                if (_loadPreviousFile == value) return;
                _loadPreviousFile = value;
                _prefsContainer.Prefs.LoadVenueFileOnStartup = _loadPreviousFile;
                NotifyOfPropertyChange(() => LoadPreviousFile);
            }
        }

        /// <summary>
        /// Writes the inverse of its value because ConvertQtoBandwidth means octaves; it does not
        /// touch the octaves field, which is refreshed from the preference on the next Initialize.
        /// </summary>
        public bool DisplayBandwidthInQ
        {
            get { return _displayBandwidthInQ; }
            set
            {
                if (_displayBandwidthInQ == value) return;
                _displayBandwidthInQ = value;
                _prefsContainer.Prefs.ConvertQtoBandwidth = !_displayBandwidthInQ;
                NotifyOfPropertyChange(() => DisplayBandwidthInQ);
            }
        }

        public bool DisplayBandwidthInOctaves
        {
            get { return _displayBandwidthInOctaves; }
            set
            {
                if (_displayBandwidthInOctaves == value) return;
                _displayBandwidthInOctaves = value;
                _prefsContainer.Prefs.ConvertQtoBandwidth = _displayBandwidthInOctaves;
                NotifyOfPropertyChange(() => DisplayBandwidthInOctaves);
            }
        }

        public bool SpecifyHiQnetAddOnAutoAmp
        {
            get { return _specifyHiQnetAddOnAutoAmp; }
            set
            {
                if (_specifyHiQnetAddOnAutoAmp == value) return;
                _specifyHiQnetAddOnAutoAmp = value;
                _prefsContainer.PMPrefs.SpecifyHiQnetAddOnAutoAmp = _specifyHiQnetAddOnAutoAmp;
                NotifyOfPropertyChange(() => SpecifyHiQnetAddOnAutoAmp);
            }
        }
        public bool IsMeasurementTabEnabled
        {
            get { return _isMeasurementTabEnabled; }
            set
            {
                if (_isMeasurementTabEnabled == value) return;
                _isMeasurementTabEnabled = value;
                _prefsContainer.PMPrefs.IsMeasurementTabEnabled = _isMeasurementTabEnabled;
                NotifyOfPropertyChange(() => IsMeasurementTabEnabled);
            }
        }
        public bool ShowDeviceNames
        {
            get { return _showDeviceNames; }
            set
            {
                if (_showDeviceNames == value) return;
                _showDeviceNames = value;
                _prefsContainer.PMPrefs.ShowDeviceNames = _showDeviceNames;
                NotifyOfPropertyChange(() => ShowDeviceNames);
            }
        }

        public bool ShowContainerNames
        {
            get { return _showContainerNames; }
            set
            {
                if (_showContainerNames == value) return;
                _showContainerNames = value;
                _prefsContainer.PMPrefs.ShowContainerNames = _showContainerNames;
                NotifyOfPropertyChange(() => ShowContainerNames);
            }
        }

        /// <summary>
        /// Each message carries which option triggered it plus both current flags, so a receiver
        /// can apply either one without reading preferences.
        /// </summary>
        void PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED optionChanged)
        {
            _event.Publish(new VenueDisplayOptionsMessage()
            {
                OptionChanged = optionChanged,
                IsShowingContainerNames = ShowContainerNames,
                IsShowingDeviceNames = ShowDeviceNames
            }, null);
        }

        public bool AutomaticZoomFitEnabled
        {
            get { return _automaticZoomFitEnabled; }
            set
            {
                if (_automaticZoomFitEnabled == value) return;
                _automaticZoomFitEnabled = value;
                _prefsContainer.PMPrefs.AutomaticZoomFitEnabled = _automaticZoomFitEnabled;
                NotifyOfPropertyChange(() => AutomaticZoomFitEnabled);
            }
        }

        /// <summary>
        /// The two version setters call each other to stay opposite. Recursion ends because the
        /// inner call sets this property back to the value it already holds and hits the early
        /// return. Only the side becoming true writes the preference, so setting DPDAVersion42 =
        /// true stores 42 while the nested DPDAVersion50 = false stores nothing.
        /// </summary>
        public bool DPDAVersion42
        {
            get { return _dpdaVersion42; }
            set
            {
                if (_dpdaVersion42 == value) 
                    return;
                _dpdaVersion42 = value;

                DPDAVersion50 = !_dpdaVersion42;
                if (_dpdaVersion42)
                {
                    _prefsContainer.PMPrefs.DPDAVersion = 42;
                }
                NotifyOfPropertyChange(() => DPDAVersion42);
                NotifyOfPropertyChange(() => DPDAVersion50);
            }
        }

        public bool DPDAVersion50
        {
            get { return _dpdaVersion50; }
            set
            {
                if (_dpdaVersion50 == value) 
                    return;
                _dpdaVersion50 = value;

                DPDAVersion42 = !_dpdaVersion50;
                if (_dpdaVersion50)
                {
                    _prefsContainer.PMPrefs.DPDAVersion = 50;
                }
                NotifyOfPropertyChange(() => DPDAVersion50);
                NotifyOfPropertyChange(() => DPDAVersion42);
            }
        }

        public string DPDAVersion4Text { get { return DPDA_VERSION_4; } }

        public string DPDAVersion5Text { get { return DPDA_VERSION_5; } }


        ObservableCollection<string> _defaultRackChoices;
        /// <summary>
        /// No equality check and no notification: every assignment writes PMPrefs.DefaultRack, even
        /// an unchanged value, and InitDefaultRack raises the notification itself.
        /// </summary>
        public string DefaultRack
        {
            get
            {
                return _defaultRack;
            }

            set
            {
                _defaultRack = value;
                _prefsContainer.PMPrefs.DefaultRack = value;
            }
        }

        public ObservableCollection<string> DefaultRackChoices
        {
            get => _defaultRackChoices;
            private set => _defaultRackChoices = value;
        }

        #endregion

        /// <summary>
        /// Has a routed-event signature so the view can wire it as a handler; both arguments are
        /// unused.
        /// </summary>
        public void ChangeErrorReportingOption(object sender, RoutedEventArgs args)
        {
            _errorReporterOption.ShowDialog();
        }

        #region IOptionsPage

        private void AddTemplateToCheckedListBox(IRackTemplate templ)
        {
            if (!(templ is Storage.RackBuilder.VRackTemplate))
                DefaultRackChoices.Add(templ.ToString());
        }

        #endregion
    }
}
