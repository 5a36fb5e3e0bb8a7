/*
 * Connects the event log options page to the shared log preferences. When the view loads,
 * Initialize copies the stored LogPrefs into the properties. From then on, each setter that
 * changes a value writes it to LogPrefs and reassigns TeltaNexLog.Preferences. The warning filter
 * is edited through a separate modal dialog, whose result is fed back through WarningPrefs. The
 * maximum record count is kept within a fixed range by CheckMax.
 */
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Utilities;

namespace PMShell.Options
{
	/// <summary>
	/// Options page for the event log. Each setter writes to the shared LogPrefs and then pushes
	/// them to TeltaNexLog.Preferences, so every change takes effect immediately.
	/// </summary>
	public class EventLogSettingsViewModel : ViewAware, IOptionsPage
	{
		/// <summary>
		/// The allowed range for the viewable record count is 100 to 3000; 2000 is used when both
		/// the entered value and the current value fall outside it.
		/// </summary>
		private const ulong MIN_VENUE_EVENTS = 100;
		private const ulong MAX_VENUE_EVENTS = 3000;
		private const ulong DEFAULT_VENUE_EVENTS = 2000;

		private readonly IPMSupportOptions _prefsContainer;
		private readonly ICustomizeWarningsDialog _customizeWarningsDialog;

		private bool _clearLog;
		private ulong _maxVenueEvents;
		private bool _instantUpdate;
		private bool _delayedUpdate;
		private bool _disableLogging;
		private bool _disableLogWarning;
		private bool _captureRALRAREXLogs;
		private WarningOptions _warningPrefs;
		private IDisplayEventLog _displayEventLog;

		public EventLogSettingsViewModel(IPMSupportOptions prefsContainer, ICustomizeWarningsDialog customizeWarningsDialog, IDisplayEventLog displayEventLog)
		{
			// Validates all three injected dependencies before they are stored.
			GuardClause.Confirm("EventLogSettingsViewModel", prefsContainer, customizeWarningsDialog, displayEventLog);

			_prefsContainer = prefsContainer;
			_customizeWarningsDialog = customizeWarningsDialog;
			_displayEventLog = displayEventLog;
			// The archive form is created once per view model and reused by every ViewArchive
			// call.
			if (archiveForm == null) archiveForm = new EventLogArchiveFormII();
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			// Properties are filled from preferences only on view load; until then they hold their
			// defaults.
			Initialize();
		}

		public bool ClearLog
		{
			get { return _clearLog; }
			set
			{
				if (_clearLog == value) return;
				_clearLog = value;

				_prefsContainer.Prefs.LogPrefs.GrowthType = _clearLog ? eLogGrowthType.ClearOld : eLogGrowthType.Continuous;

				NotifyOfPropertyChange(() => ClearLog);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public ulong MaxVenueEvents
		{
			get { return _maxVenueEvents; }
			set
			{
				if (_maxVenueEvents == value) return;
				// The equality check compares the raw input, but the stored value is the clamped
				// one. For example, with 2000 stored and 5000 entered, CheckMax keeps 2000.
				_maxVenueEvents = CheckMax(value);

				_prefsContainer.Prefs.LogPrefs.MaxSize = _maxVenueEvents;
				NotifyOfPropertyChange(() => MaxVenueEvents);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public bool InstantUpdate
		{
			get { return _instantUpdate; }
			set
			{
				if (_instantUpdate == value) return;
				_instantUpdate = value;

				// InstantUpdate and DelayedUpdate write the same preference with opposite sense,
				// so whichever is set last decides it.
				_prefsContainer.Prefs.LogPrefs.DelayedUpdate = !_instantUpdate;

				NotifyOfPropertyChange(() => InstantUpdate);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public bool DelayedUpdate
		{
			get { return _delayedUpdate; }
			set
			{
				if (_delayedUpdate == value) return;
				_delayedUpdate = value;

				_prefsContainer.Prefs.LogPrefs.DelayedUpdate = _delayedUpdate;

				NotifyOfPropertyChange(() => DelayedUpdate);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public bool LoggingDisable
		{
			get { return _disableLogging; }
			set
			{
				if (_disableLogging.Equals(value)) return;

				_disableLogging = value;
				_prefsContainer.Prefs.LogPrefs.Disable = _disableLogging;
				NotifyOfPropertyChange(() => LoggingDisable);
				// DisableLogWarning mirrors the inverse of the disable flag and is updated before
				// preferences are pushed.
				DisableLogWarning = !_disableLogging;

				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public bool ShowCaptureRALRAREXLogs
		{
			get
			{
				// The capture option is hidden when running as Performance Manager and shown
				// otherwise.
				if (ApplicationState.IsPerformanceManager) return false;
				return true;
			}
		}
		public bool CaptureRALRAREXLogs
		{
			get { return _captureRALRAREXLogs; }
			set
			{
				if (_captureRALRAREXLogs == value) return;
				_captureRALRAREXLogs = value;

				_prefsContainer.Prefs.LogPrefs.CaptureRALRAREXLogs = _captureRALRAREXLogs;

				NotifyOfPropertyChange(() => CaptureRALRAREXLogs);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		public bool DisableLogWarning
		{
			get { return _disableLogWarning; }
			set
			{
				// There is no equality check here, so each assignment raises a notification even
				// when the value is unchanged.
				_disableLogWarning = value;
				NotifyOfPropertyChange(() => DisableLogWarning);
			}
		}

		public WarningOptions WarningPrefs
		{
			get { return _warningPrefs; }
			set
			{
				if (_warningPrefs == value) return;

				_warningPrefs = value;
				_prefsContainer.Prefs.LogPrefs.WarningPrefs = _warningPrefs;

				NotifyOfPropertyChange(() => WarningPrefs);
				TeltaNexLog.Preferences = _prefsContainer.Prefs.LogPrefs;
			}
		}

		/// <summary>
		/// This requires the injected dialog to be a CustomizeWarningsDialogViewModel, because its
		/// UserOptions is read directly.
		/// </summary>
		public void CustomizeWarnings()
		{
			var viewModel = _customizeWarningsDialog as CustomizeWarningsDialogViewModel;

			var view = Caliburn.Micro.ViewLocator.LocateForModel(_customizeWarningsDialog, null, null);
			// Binding attaches the view, which runs the dialog's OnViewAttached and its modal
			// ShowDialog. By the time Bind returns, the dialog has closed, and UserOptions holds
			// either the accepted flags or the unchanged loaded ones.
			Caliburn.Micro.ViewModelBinder.Bind(_customizeWarningsDialog, view, null);

			WarningPrefs = viewModel.UserOptions;
		}

		public void ViewArchive()
		{
			if (archiveForm != null)
			{
				archiveForm.ShowDialog();
			}
		}

		/// <summary>
		/// The dialog is built with the allowed range as its message. An out-of-range input falls
		/// back to the current value if that value is valid, or to 2000 otherwise. For example, on
		/// the first load with 0 stored and 50 in preferences, the result is 2000.
		/// </summary>
		private ulong CheckMax(ulong maxVenueEvents)
		{
			if (maxVenueEvents < MIN_VENUE_EVENTS || maxVenueEvents > MAX_VENUE_EVENTS)
			{
				var equalityTest = new Dialog<Answer>(DialogType.OkOnly, "Maximum Viewable Records", "Please enter a value between " + MIN_VENUE_EVENTS + " and " + MAX_VENUE_EVENTS, Answer.Ok);

				maxVenueEvents = ((_maxVenueEvents < MIN_VENUE_EVENTS) || (_maxVenueEvents > MAX_VENUE_EVENTS)) ? DEFAULT_VENUE_EVENTS : _maxVenueEvents;
			}

			return maxVenueEvents;
		}

		private void Initialize()
		{
			// Each assignment goes through its setter, so any value that differs from the field's
			// default is written back to LogPrefs and pushed to TeltaNexLog.Preferences.
			ClearLog = _prefsContainer.Prefs.LogPrefs.GrowthType == eLogGrowthType.ClearOld;
			MaxVenueEvents = _prefsContainer.Prefs.LogPrefs.MaxSize;
			InstantUpdate = !_prefsContainer.Prefs.LogPrefs.DelayedUpdate;
			DelayedUpdate = _prefsContainer.Prefs.LogPrefs.DelayedUpdate;
			LoggingDisable = _prefsContainer.Prefs.LogPrefs.Disable;
			DisableLogWarning = !_prefsContainer.Prefs.LogPrefs.Disable;
			CaptureRALRAREXLogs = _prefsContainer.Prefs.LogPrefs.CaptureRALRAREXLogs;
			WarningPrefs = _prefsContainer.Prefs.LogPrefs.WarningPrefs;
		}
		private bool _isControlsEnabled = true;
		public bool IsControlsEnabled
		{
			get { return _isControlsEnabled; }
			set
			{
				if (_isControlsEnabled == value) return;
				else
				{
					_isControlsEnabled = value;
					NotifyOfPropertyChange(() => IsControlsEnabled);
				}
			}
		}
		/// <summary>
		/// Opens the on-screen integer keypad for the control that received the mouse-up.
		/// </summary>
		public void MaxVenueEvents_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
		{
			PMComponents.Controls.OnScreenKeypad.IntegerKeypad(source, false);
		}
		EventLogArchiveFormII archiveForm = null;
	}
}
