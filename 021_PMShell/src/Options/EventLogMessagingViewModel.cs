/*
 * Backs an options page for emailing event log entries, mapping each setting onto the shared
 * `Prefs.LogPrefs` object held by the injected options container. Every property setter writes its
 * value straight into `LogPrefs` and raises a change notification, so the page and the stored
 * preferences stay in step. When the view loads, `Initialize` copies the stored values back into
 * the properties. Turning email on runs `DisplayWarning`, which reads the string properties, so
 * those must be loaded first. `CheckEmailSettings` checks the stored settings when they are saved
 * and asks the user whether to keep them. The mouse-up handlers open on-screen keyboards for the
 * text fields.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using PMComponents.Controls;
using Foundation.Interfaces;
using Utilities;

namespace PMShell.Options
{
    /// <summary>
    /// Caliburn `ViewAware` supplies the view-loaded hook and property change notification;
    /// `IOptionsPage` lets the shell host this as one page of its options dialog.
    /// </summary>
    public class EventLogMessagingViewModel : ViewAware, IOptionsPage
    {
        /// <summary>
        /// The single source and sink of all settings here; every setter writes into
        /// `Prefs.LogPrefs` through it.
        /// </summary>
        private readonly IPMSupportOptions _prefsContainer;

        /// <summary>
        /// Backing fields mirror values in `LogPrefs`; they start at defaults until `Initialize`
        /// runs on view load.
        /// </summary>
        private bool _sendEmail;
        private bool _errorType;
        private bool _warningType;
        private bool _informationType;
        private bool _highPriority;
        private bool _mediumPriority;
        private bool _lowPriority;
        private bool _deviceCategory;
        private bool _protocolCategory;
        private bool _applicationCategory;
        private bool _advancedOptions;
        private bool _useSSL;
        /// <summary>
        /// These strings stay null until `Initialize` assigns them, and `DisplayWarning` calls
        /// `Contains` and `Length` on three of them.
        /// </summary>
        private string _smtpServer, _emailAddress, _fromEmail, _subject, _userName, _password;
        private ushort _serverPort;
        /// <summary>
        /// Set to true by `DisplayWarning` when a required address field is empty or has spaces;
        /// the shown code does not reset it to false.
        /// </summary>
        private bool _invalidEntries;

        /// <summary>
        /// Local enable flag; the getter of `IsControlsEnabled` also folds in the global logging
        /// disable switch.
        /// </summary>
        private bool _isControlsEnabled = true;

        public EventLogMessagingViewModel(IPMSupportOptions prefsContainer)
        {
            // The container is checked before it is stored, because every property access goes
            // through it.
            Foundation.GuardClause.Confirm(nameof(EventLogMessagingViewModel), prefsContainer);

            _prefsContainer = prefsContainer;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Values are loaded only once the view exists, so any warning dialogs raised during
            // loading have a window to appear over.
            Initialize();
        }

        public bool SendEmail
        {
            get { return _sendEmail; }
            set
            {
                // Returning early on an unchanged value means the warning below fires only on a
                // change from false to true, not on every assignment.
                if (_sendEmail == value) return;

                _sendEmail = value;
                _prefsContainer.Prefs.LogPrefs.SendEmail = _sendEmail;

                NotifyOfPropertyChange(() => SendEmail);

                // Missing addresses are only worth warning about when event logging itself is not
                // disabled.
                if (_sendEmail && !_prefsContainer.Prefs.LogPrefs.Disable)
                {
                    DisplayWarning();
                }
            }
        }

        public string SMTPServer
        {
            get { return _smtpServer; }
            set
            {
                if (_smtpServer == value) return;
                _smtpServer = value;
                _prefsContainer.Prefs.LogPrefs.SMTPserver = _smtpServer;
                NotifyOfPropertyChange(() => SMTPServer);
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (_emailAddress == value) return;
                _emailAddress = value;
                _prefsContainer.Prefs.LogPrefs.EmailAddress = _emailAddress;
                NotifyOfPropertyChange(() => EmailAddress);
            }
        }

        public string FromEmail
        {
            get { return _fromEmail; }
            set
            {
                if (_fromEmail == value) return;
                _fromEmail = value;
                _prefsContainer.Prefs.LogPrefs.EmailFrom = _fromEmail;
                NotifyOfPropertyChange(() => FromEmail);
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject == value) return;
                _subject = value;
                _prefsContainer.Prefs.LogPrefs.EmailSubject = _subject;
                NotifyOfPropertyChange(() => Subject);
            }
        }

        public bool ErrorType
        {
            get { return _errorType; }
            set
            {
                if (_errorType == value) return;
                _errorType = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendTypeError = _errorType;
                NotifyOfPropertyChange(() => ErrorType);
            }
        }

        public bool WarningType
        {
            get { return _warningType; }
            set
            {
                if (_warningType == value) return;
                _warningType = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendTypeWarning = _warningType;
                NotifyOfPropertyChange(() => WarningType);
            }
        }

        public bool InformationType
        {
            get { return _informationType; }
            set
            {
                if (_informationType == value) return;
                _informationType = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendTypeInfo = _informationType;
                NotifyOfPropertyChange(() => InformationType);
            }
        }

        public bool HighPriority
        {
            get { return _highPriority; }
            set
            {
                if (_highPriority == value) return;
                _highPriority = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendPriorityHigh = _highPriority;
                NotifyOfPropertyChange(() => HighPriority);
            }
        }

        public bool MediumPriority
        {
            get { return _mediumPriority; }
            set
            {
                if (_mediumPriority == value) return;
                _mediumPriority = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendPriorityMedium = _mediumPriority;
                NotifyOfPropertyChange(() => MediumPriority);
            }
        }

        public bool LowPriority
        {
            get { return _lowPriority; }
            set
            {
                if (_lowPriority == value) return;
                _lowPriority = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendPriorityLow = _lowPriority;
                NotifyOfPropertyChange(() => LowPriority);
            }
        }

        public bool DeviceCategory
        {
            get { return _deviceCategory; }
            set
            {
                if (_deviceCategory == value) return;
                _deviceCategory = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendCategoryDevice = _deviceCategory;
                NotifyOfPropertyChange(() => DeviceCategory);
            }
        }

        public bool ProtocolCategory
        {
            get { return _protocolCategory; }
            set
            {
                if (_protocolCategory == value) return;
                _protocolCategory = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendCategoryProtocol = _protocolCategory;
                NotifyOfPropertyChange(() => ProtocolCategory);
            }
        }

        public bool ApplicationCategory
        {
            get { return _applicationCategory; }
            set
            {
                if (_applicationCategory == value) return;
                _applicationCategory = value;
                _prefsContainer.Prefs.LogPrefs.EmailSendCategoryApplication = _applicationCategory;
                NotifyOfPropertyChange(() => ApplicationCategory);
            }
        }

        /// <summary>
        /// Like every other setter here, this writes to `LogPrefs` at once, so the change is held
        /// there before any save check runs.
        /// </summary>
        public bool AdvancedOptions
        {
            get { return _advancedOptions; }
            set
            {
                if (_advancedOptions == value) return;

                _advancedOptions = value;
                    _prefsContainer.Prefs.LogPrefs.UseAdvancedOptions = _advancedOptions;

                NotifyOfPropertyChange(() => AdvancedOptions);
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName == value) return;

                _userName = value;
                _prefsContainer.Prefs.LogPrefs.UserName = _userName;

                NotifyOfPropertyChange(() => UserName);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;

                _password = value;
                _prefsContainer.Prefs.LogPrefs.Password = _password;

                NotifyOfPropertyChange(() => Password);
            }
        }

        /// <summary>
        /// The port is a `ushort`, so the bound field can only hold 0 to 65535.
        /// </summary>
        public ushort ServerPort
        {
            get { return _serverPort; }
            set
            {
                if (_serverPort == value) return;

                _serverPort = value;
                _prefsContainer.Prefs.LogPrefs.ServerPort = _serverPort;

                NotifyOfPropertyChange(() => ServerPort);
            }
        }

        public bool UseSSL
        {
            get { return _useSSL; }
            set
            {
                if (_useSSL == value) return;

                _useSSL = value;
                _prefsContainer.Prefs.LogPrefs.Ssl = _useSSL;

                NotifyOfPropertyChange(() => UseSSL);
            }
        }

        /// <summary>
        /// A plain flag without change notification; setting it does not refresh any bound control.
        /// </summary>
        public bool IsInvalidEntry
        {
            get { return _invalidEntries; }
            set { _invalidEntries = value; }
        }

        public bool IsControlsEnabled
        {
            // Controls are off whenever `LogPrefs.Disable` is true, whatever the local flag holds;
            // the setter only notifies when the local flag changes.
            get { return _isControlsEnabled && !_prefsContainer.Prefs.LogPrefs.Disable; }
            set
            {
                if (_isControlsEnabled == value) return;
                _isControlsEnabled = value;

                NotifyOfPropertyChange(() => IsControlsEnabled);
            }
        }

        /// <summary>
        /// Validates the email settings stored in the given container and returns how the user
        /// answered. It returns `None` when email is off. It returns `Yes` when no problem is found
        /// or the user keeps the settings, and `No` when the user declines, which also switches
        /// email off.
        /// </summary>
        public WPFMessageBoxResult CheckEmailSettings(IPMSupportOptions prefsContainer)
        {
            var btn = WPFMessageBoxResult.Yes;

            // Each check below can show its own dialog and overwrite `btn`, so the answer to the
            // last dialog shown decides the result.
            if (prefsContainer.Prefs.LogPrefs.SendEmail == true)
            {
                // check to see if any of the email information is incomplete
                if (prefsContainer.Prefs.LogPrefs.SMTPserver.Length == 0 ||
                    prefsContainer.Prefs.LogPrefs.EmailAddress.Length == 0 ||
                    prefsContainer.Prefs.LogPrefs.EmailFrom.Length == 0)
                {
                    // Blank SMTP server, address or from fields trigger a prompt. An empty address
                    // then also fails the regex below, so the user is asked twice and only the
                    // second answer counts.
                    btn = WPFMessageBox.Show("Email Configuration Warning", "Must fill in the SMTP Server, Address and From fields before any emails will be sent." +
                            "\nDo you really want to save these settings? ", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
                }

                // verify email addresses are valid
                var emailRegex = new Regex(@"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$");
                // The pattern needs a local part, an @, a domain and a final dot followed by 2 to
                // 4 letters. For example, a top-level part of 5 letters fails, as do surrounding
                // spaces.
                if (!emailRegex.IsMatch(prefsContainer.Prefs.LogPrefs.EmailAddress))
                {
                    var msg = string.Format(
                        "The Address field must contain a valid email address before any emails will be sent." +
                        "\r\n" +
                        "\r\nDo you really want to save these settings? ");
                    btn = WPFMessageBox.Show("Email Configuration Warning", msg, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
                }

                // The rejected characters are backslash, space, double quote, $, #, %, semicolon,
                // pipe and backtick. This is stricter than the regex, whose local part allows %.
                var illChars = "\\ \"$#%;|`".ToCharArray();
                var smtpErr = prefsContainer.Prefs.LogPrefs.SMTPserver.IndexOfAny(illChars);
                var addrErr = prefsContainer.Prefs.LogPrefs.EmailAddress.IndexOfAny(illChars);
                var frmErr = prefsContainer.Prefs.LogPrefs.EmailFrom.IndexOfAny(illChars);

                // `IndexOfAny` returns -1 when no rejected character is found, so any larger index
                // in the three fields triggers the prompt.
                if (smtpErr > -1 || addrErr > -1 || frmErr > -1)
                {
                    var msg = string.Format(
                            "The SMTP Server, Address and From fields must not contain any of the following characters " +
                            "before any emails will be sent: \"{0}\"", new string(illChars));
                    msg += "\r\n" +
                           "\r\nDo you really want to save these settings? ";

                    btn = WPFMessageBox.Show("Email Configuration Warning", msg, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
                }
            }
            else
            {
                // With email off there is nothing to check, and `None` lets the caller tell this
                // case apart from an explicit `Yes`.
                btn = WPFMessageBoxResult.None;
                return btn;
            }

            // A `No` answer turns email sending off in the container that was passed in, which may
            // differ from the one this page holds.
            if (btn == WPFMessageBoxResult.No)
                prefsContainer.Prefs.LogPrefs.SendEmail = false;
            else if (btn == WPFMessageBoxResult.Yes)
                btn = WPFMessageBoxResult.Yes;

            return btn;
        }

        /// <summary>
        /// Each text field opens the alphanumeric on-screen keyboard for the control that raised
        /// the event.
        /// </summary>
        public void SMTPServer_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }
        public void EmailAddr_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }
        public void FromEmail_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }
        public void Subject_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }
        public void Username_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }
        public void Password_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(source);
        }

        /// <summary>
        /// The port field opens the numeric keypad instead of the alphabetic keyboard.
        /// </summary>
        public void ServerPort_PreviewMouseUp(object source, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(source, false);
        }

        /// <summary>
        /// Shows up to two OK-only warnings, one for spaces and one for empty fields, and records
        /// any problem in `_invalidEntries`. Unlike `CheckEmailSettings`, it changes no settings.
        /// </summary>
        private void DisplayWarning()
        {
            WPFMessageBoxResult result;
            // email settings contain spaces
            if (SMTPServer.Contains(" ") || EmailAddress.Contains(" ") || FromEmail.Contains(" "))
            {
                // Only spaces are checked here; the full set of rejected characters is checked in
                // `CheckEmailSettings`.
                result = WPFMessageBox.Show("Email Configuration Warning", "The SMTP Server, Address and From fields must not contain any spaces " +
                    "before any emails will be sent. ", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);

                // Both checks can fire for the same input, so a field of only spaces passes the
                // empty check, while a mix of empty and spaced fields shows both dialogs.
                _invalidEntries = true;
            }

            // email settings are empty here
            if (SMTPServer.Length == 0 || EmailAddress.Length == 0 || FromEmail.Length == 0)
            {
                // An empty field gives `Length` 0; the check assumes `Initialize` has already
                // replaced the null defaults.
                result = WPFMessageBox.Show("Email Configuration Warning", "Must fill in the SMTP Server, Address and From fields before any emails will be sent. ",
                    WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);

                _invalidEntries = true;
            }
        }

        /// <summary>
        /// Method initializes the view.
        /// </summary>
        private void Initialize()
        {   
            // The three address fields are loaded before `SendEmail` because its setter may run
            // `DisplayWarning`, which reads them.
            SMTPServer = _prefsContainer.Prefs.LogPrefs.SMTPserver;
            EmailAddress = _prefsContainer.Prefs.LogPrefs.EmailAddress;
            FromEmail = _prefsContainer.Prefs.LogPrefs.EmailFrom;
            // Because `_sendEmail` starts false, a stored true value raises the setter's change
            // path. If logging is not disabled, simply opening the page can show the warnings.
            SendEmail = _prefsContainer.Prefs.LogPrefs.SendEmail;
            Subject = _prefsContainer.Prefs.LogPrefs.EmailSubject;

            ErrorType = _prefsContainer.Prefs.LogPrefs.EmailSendTypeError;
            WarningType = _prefsContainer.Prefs.LogPrefs.EmailSendTypeWarning;
            InformationType = _prefsContainer.Prefs.LogPrefs.EmailSendTypeInfo;
            HighPriority = _prefsContainer.Prefs.LogPrefs.EmailSendPriorityHigh;
            MediumPriority = _prefsContainer.Prefs.LogPrefs.EmailSendPriorityMedium;
            LowPriority = _prefsContainer.Prefs.LogPrefs.EmailSendPriorityLow;
            DeviceCategory = _prefsContainer.Prefs.LogPrefs.EmailSendCategoryDevice;
            ProtocolCategory = _prefsContainer.Prefs.LogPrefs.EmailSendCategoryProtocol;
            ApplicationCategory = _prefsContainer.Prefs.LogPrefs.EmailSendCategoryApplication;

            // Advanced connection settings are loaded last; their setters take no part in the
            // warning checks.
            AdvancedOptions = _prefsContainer.Prefs.LogPrefs.UseAdvancedOptions;
            UserName = _prefsContainer.Prefs.LogPrefs.UserName;
            Password = _prefsContainer.Prefs.LogPrefs.Password;
            ServerPort = _prefsContainer.Prefs.LogPrefs.ServerPort;
            UseSSL = _prefsContainer.Prefs.LogPrefs.Ssl;
        }
    }
}
