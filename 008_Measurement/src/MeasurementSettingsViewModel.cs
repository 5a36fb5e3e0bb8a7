/*
 * Backs the measurement options dialog, editing coherence settings as local copies that are
 * written to the settings model only by AcceptChanges. The view edits the fields, each edit
 * re-raises IsDirty, and AcceptChanges commits, publishes MsrmtCohSettingsChanged if a model value
 * really changed, and closes. The fields are reloaded from the model on view load, on cancel and
 * on every deactivation, so edits that were not accepted are discarded. TimeoutInterval is the
 * exception: it writes straight to the message manager as soon as it parses.
 */
namespace Measurement
{
    using System.ComponentModel;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using PMComponents.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class MeasurementSettingsViewModel : Screen, IMeasurementSettingsViewModel
    {
        #region Private member

        private readonly IMeasurementSettingModel _settingsModel;
        private readonly IEventAggregator _events;
        private readonly IPMPreferences _preferences;
        private readonly IMeasurementMessageManager _msrmtMsgManager;
        private bool _isCohEnabled;
        private bool _isCohBlankingEnabled;
        private string _coherenceBlanking;
        private bool _isControlsEnabled;
        private string _timeoutInterval;
        #endregion Private member



        #region Constructor

        public MeasurementSettingsViewModel(IMeasurementSettingModel  settingsModel,
                                            IPMPreferences            preferences,
                                            IMeasurementMessageManager msrmtMsgManager,
                                            IEventAggregator          events)
        {
            GuardClause.Confirm("PlatformSelectionViewModel", settingsModel, preferences, msrmtMsgManager, events);

            _settingsModel = settingsModel;
            _events = events;
            _preferences = preferences;
            _msrmtMsgManager = msrmtMsgManager;
            // The timeout text is read from the manager only here, since LoadDataFromModel does
            // not touch it.
            _timeoutInterval = _msrmtMsgManager.MsrmtTimeoutInterval.ToString();
            LoadDataFromModel();
            this.DisplayName = "Measurement Options";
        }

        #endregion Constructor

        #region Public member

        public bool IsCohEnabled
        {
            get { return _isCohEnabled; }
            set
            {
                if (value != _isCohEnabled)
                {
                    _isCohEnabled = value;
                    this.NotifyOfPropertyChange(() => IsCohEnabled);
                    this.NotifyOfPropertyChange(() => IsDirty);
                }
            }
        }

        public bool IsCohBlankingEnabled
        {
            get { return _isCohBlankingEnabled; }
            set
            {
                if (value != _isCohBlankingEnabled)
                {
                    _isCohBlankingEnabled = value;
                    this.NotifyOfPropertyChange(() => IsCohBlankingEnabled);
                    this.NotifyOfPropertyChange(() => IsDirty);
                }
            }
        }

        public string CoherenceBlanking
        {
            get { return _coherenceBlanking; }
            set
            {
                int value1;
                // Only text that parses as an integer from 0 to 100 is kept. For example "150",
                // "-1" or "abc" leave the previous value in place with no notification, so the
                // bound view keeps showing the rejected text.
                if (value != _coherenceBlanking
                    && !string.IsNullOrWhiteSpace(value)
                    && int.TryParse(value, out value1)
                    && value1 >= 0 && value1 <= 100)
                {
                    _coherenceBlanking = value;
                    this.NotifyOfPropertyChange(() => CoherenceBlanking);
                    this.NotifyOfPropertyChange(() => IsDirty);
                }
            }
        }

        public string TimeoutInterval
        {
            get { return _timeoutInterval; }
            set
            {
                int value1;
                // Any integer text is applied to the manager at once, without waiting for
                // AcceptChanges, and CancelChanges does not roll it back. This property raises no
                // change notification.
                if (value != _timeoutInterval
                    && !string.IsNullOrWhiteSpace(value)
                    && int.TryParse(value, out value1))
                {
                    _timeoutInterval = value;
                    _msrmtMsgManager.MsrmtTimeoutInterval = value1;
                }
            }
        }

        /// <summary>
        /// Gets State of Controls
        /// </summary>
        public bool IsControlsEnabled
        {
            get { return _isControlsEnabled; }
            set { _isControlsEnabled = value; }
        }

        public bool DisplayUtilityMenu
        {
            get { return _preferences.DisplayUtilitiesMenu; }
        }

        /// <summary>
        /// Gets whether the Measurement Settings differ from the model
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // Compares each local value with the model in turn and returns true at the first
                // difference. CoherenceBlanking is compared as text against the model's integer
                // converted to a string, so with a model value of 30, "030" counts as dirty while
                // "30" does not.
                bool is_coh_enabled_setting  = _settingsModel.IsCohEnabled;
                if (is_coh_enabled_setting.Equals(IsCohEnabled))
                {
                    if (_settingsModel.IsCohBlankingEnabled.Equals(IsCohBlankingEnabled))
                    {
                        return (!_settingsModel.CoherenceBlanking.ToString().Equals(CoherenceBlanking)) ? true : false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        #endregion Public member

        #region Interface member & Events

        public void CoheranceBlanking_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Checks whether all controls have valid selections and gives appropriate error
        /// message if not.
        /// </summary>
        /// <param name="errorMessage">Error message, empty if validation succeeds.</param>
        /// <returns>true if validation succeeds, false otherwise.</returns>
        public bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Method to Save changes in Measurement Settings to config
        /// </summary>
        public bool AcceptChanges()
        {
            // Returns false and leaves the dialog open when nothing differs from the model.
            if (!IsDirty)
            {
                return false;
            }

            // The old model values are captured first so that the change event below fires only
            // when the model actually ends up different.
            bool is_coh_enabled_setting = _settingsModel.IsCohEnabled;
            bool is_coh_blanking_setting = _settingsModel.IsCohBlankingEnabled;
            int coh_blanking_setting = _settingsModel.CoherenceBlanking;

            // Coherence Enabled
            _settingsModel.IsCohEnabled = IsCohEnabled;
            // Coherence blanking enabled
            _settingsModel.IsCohBlankingEnabled = IsCohBlankingEnabled;
            // Coherence blanking
            int coh_blanking = 0;
            // CoherenceBlanking already passed range validation in its setter, so the parse should
            // succeed; if it fails, the model keeps its old value.
            if(int.TryParse(CoherenceBlanking, out coh_blanking))
            { 
                _settingsModel.CoherenceBlanking = coh_blanking;
            }

            if (!is_coh_enabled_setting.Equals(_settingsModel.IsCohEnabled)
                || !is_coh_blanking_setting.Equals(_settingsModel.IsCohBlankingEnabled)
                || !coh_blanking_setting.Equals(_settingsModel.CoherenceBlanking))
            {
                _events.Publish(new MsrmtCohSettingsChanged());
            }
            // The dialog closes only on the path where changes were committed.
            TryClose();
            return true;
        }

        /// <summary>
        /// Method to cancel changes in Measurement Settings
        /// </summary>
        public void CancelChanges()
        {
            LoadDataFromModel();
            TryClose();
        }

        /// <summary>
        /// Method to load data from model to fill up controls on view load
        /// </summary>
        public void LoadDataFromModel()
        {
            // The backing fields are written directly so the setters' range checks and IsDirty
            // notifications are skipped, and then the three properties are notified together so
            // the view refreshes.
            _isCohEnabled = _settingsModel.IsCohEnabled;
            _isCohBlankingEnabled = _settingsModel.IsCohBlankingEnabled;
            _coherenceBlanking = _settingsModel.CoherenceBlanking.ToString();

            this.NotifyOfPropertyChange(() => IsCohEnabled);
            this.NotifyOfPropertyChange(() => IsCohBlankingEnabled);
            this.NotifyOfPropertyChange(() => CoherenceBlanking);
        }

        #endregion Interface member & Events

        #region Protected member

        protected override void OnViewLoaded(object view)
        {
            // Reloading when the view loads makes a reopened dialog show current model values
            // instead of leftovers from the last session.
            LoadDataFromModel();
        }

        /// <summary>
        /// Handle when this is deactivated - cancel
        /// </summary>
        /// <param name="close"></param>
        protected override void OnDeactivate(bool close)
        {
            // Reloading before the base deactivation discards any edits that were not accepted,
            // whether the screen closes or is only deactivated.
            LoadDataFromModel();
            base.OnDeactivate(close);
        }

        #endregion Protected member
    }
}
