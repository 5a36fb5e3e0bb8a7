using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using PMComponents.Controls;
using Screen = Caliburn.Micro.Screen;
using System.Windows.Input;
using Utilities;
using System.Threading.Tasks;

namespace Measurement
{
    /// <summary>
    /// The View Model for the MeasurementNetworkSettingsView
    /// </summary>
    public class MeasurementNetworkSettingsViewModel : Screen, IMeasurementNetworkSettingsViewModel,
                                                       IHaveMeasurementChange, IHandle<PMSmaartAppDiscovered>,
                                                       IHandle<FileClearEvent>
    {
        #region [ Private Variables ]

        private const int MIN_IP_BOX_VALUE = 0x00;
        private const int MAX_IP_BOX_VALUE = 0xFE;
        private const int MIN_PORT_NUMBER = 0x01;
        private const int MAX_PORT_NUMBER = 65535;
        private readonly IMeasurementSettingModel _settingsModel;
        private readonly ISAPIConnectionManager _connectionManager;
        private readonly IMeasurementControlPanelViewModel _msrmtControlPanelVM;
        private readonly IMeasurementMessageManager _msrmtManager;
        private readonly IStateMachine _stateMachine;
        private readonly IEventAggregator _events;
        private bool _smaartAPI;
        private bool _sysTuneAPI;
        private ObservableCollection<IPEndPoint> _discoveredSmaartApps;
        private IPEndPoint _selectedSmaartApp;
        private bool _isControlsEnabled;
        private int _portNumber;
        private int _firstIPAddr;
        private int _secondIPAddr;
        private int _thirdIPAddr;
        private int _fourthIPAddr;
        private bool _isAutoScan;
        private bool _isForced;

        #endregion

        #region [ C'Tor ]

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="settingsModel">The settings model.</param>
        /// <param name="connectionManager">The Measurement Device Connection Manager.</param>
        /// <param name="msrmtControlPanelVM">The measurement control panel view model.</param>
        /// <param name="msrmtManager">Instance of IMeasurementMessageManager</param>
        /// <param name="stateMachine">State Machine</param>
        /// <param name="events">Event Aggregator</param>
        public MeasurementNetworkSettingsViewModel(IMeasurementSettingModel settingsModel,
                                                   ISAPIConnectionManager connectionManager,
                                                   IMeasurementControlPanelViewModel msrmtControlPanelVM,
                                                   IMeasurementMessageManager msrmtManager,
                                                   IStateMachine stateMachine, IEventAggregator events)
        {
            GuardClause.Confirm("PlatformSelectionViewModel", settingsModel, connectionManager, msrmtControlPanelVM,
                msrmtManager, stateMachine, events);

            _settingsModel = settingsModel;
            _connectionManager = connectionManager;
            _msrmtControlPanelVM = msrmtControlPanelVM;
            _msrmtManager = msrmtManager;
            _stateMachine = stateMachine;
            _events = events;
            _isForced = false;
            _events.Subscribe(this);

            SetAddressPort(GetLocalIPAddress());
            _discoveredSmaartApps = new ObservableCollection<IPEndPoint>();
            DisplayName = "Connect to Measurement System";
        }

        #endregion

        #region [ Public Properties ]

        /// <summary>
        /// Gets the user selected platform type in list view
        /// </summary>
        public MeasurementPlatform PlatformSelected { get; set; }

        /// <summary>
        /// Gets the display text of the smaart option
        /// </summary>
        public string SmaartText => "Smaart";

        /// <summary>
        /// Gets the display text of the sys_tune option
        /// </summary>
        public string SysTunetext => "SysTune (Coming Soon)";

        /// <summary>
        /// Gets/sets/notifies whether smaart option is chosen in list view
        /// </summary>
        public bool SmaartAPI
        {
            get { return _smaartAPI; }
            set
            {
                if (_smaartAPI == value)
                {
                    return;
                }
                _smaartAPI = value;
                UpdatePlatformType();
                NotifyOfPropertyChange(() => IsDirty);
                NotifyOfPropertyChange(() => SmaartAPI);
                NotifyOfPropertyChange(() => SysTuneAPI);
            }
        }

        /// <summary>
        /// Gets/sets/notifies whether sys_tune option is chosen in list view
        /// </summary>
        public bool SysTuneAPI
        {
            get { return _sysTuneAPI; }
            set
            {
                if (_sysTuneAPI == value)
                {
                    return;
                }
                _sysTuneAPI = value;
                UpdatePlatformType();
                NotifyOfPropertyChange(() => IsDirty);
                NotifyOfPropertyChange(() => SmaartAPI);
                NotifyOfPropertyChange(() => SysTuneAPI);
            }
        }

        /// <summary>
        /// Gets/sets/notifies if the IP address Ui componenets should be disables when the
        /// Controls are disabled
        /// </summary>
        public bool IsControlsEnabled
        {
            get { return _isControlsEnabled; }
            set
            {
                if (value != _isControlsEnabled)
                {
                    _isControlsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets whether any smaart/SysTune app is discovered or not
        /// </summary>
        public bool IsAppDiscovered { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically find the smaart application or not
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatic scan smart application]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoScanSmartApplication
        {
            get { return _isAutoScan; }
            set
            {
                _isAutoScan = value;
                NotifyOfPropertyChange(() => AutoScanSmartApplication);
            }
        }

        /// <summary>
        /// Gets/sets the list of discovered smaart APP instances over the network
        /// </summary>
        public ObservableCollection<IPEndPoint> DiscoveredSmaartApps
        {
            get { return _discoveredSmaartApps; }
            set
            {
                if (_discoveredSmaartApps == value)
                {
                    return;
                }
                _discoveredSmaartApps = value;
            }
        }

        /// <summary>
        /// Gets/sets the Selected smaart app from the list view
        /// </summary>
        public IPEndPoint SelectedSmaartApp
        {
            get { return _selectedSmaartApp; }
            set
            {
                if (_selectedSmaartApp == value)
                {
                    return;
                }
                _selectedSmaartApp = value;
                NotifyOfPropertyChange(() => IsDirty);
                NotifyOfPropertyChange(() => SelectedSmaartApp);
            }
        }

        /// <summary>
        /// Gets/sets the ip address first ip filed string
        /// </summary>
        public string FirstIPAddr
        {
            get { return _firstIPAddr.ToString(); }
            set
            {
                int value1;
                // The first octet uses MIN_PORT_NUMBER (1) as its lower bound, so 0 is refused
                // here while the other octets allow it. An invalid or unchanged entry still raises
                // the notification, so the box goes back to the stored value.
                if (value != null && int.TryParse(value, out value1) && value1 != _firstIPAddr &&
                    value1 >= MIN_PORT_NUMBER && value1 <= MAX_IP_BOX_VALUE)
                {
                    _firstIPAddr = value1;
                    NotifyOfPropertyChange(() => IsDirty);
                }
                // Notifying even when the value was refused makes the box show the last accepted
                // value again instead of the rejected text.
                NotifyOfPropertyChange(() => FirstIPAddr);
            }
        }


        /// <summary>
        /// Gets/sets the ip address second ip filed string
        /// </summary>
        public string SecondIPAddr
        {
            get { return _secondIPAddr.ToString(); }
            set
            {
                int value1;
                if (value != null && int.TryParse(value, out value1) && value1 != _secondIPAddr &&
                    value1 >= MIN_IP_BOX_VALUE && value1 <= MAX_IP_BOX_VALUE)
                {
                    _secondIPAddr = value1;
                    NotifyOfPropertyChange(() => IsDirty);
                }
                NotifyOfPropertyChange(() => SecondIPAddr);
            }
        }


        /// <summary>
        /// Gets/sets the ip address third ip filed string
        /// </summary>
        public string ThirdIPAddr
        {
            get { return _thirdIPAddr.ToString(); }
            set
            {
                int value1;
                if (value != null && int.TryParse(value, out value1) && value1 != _thirdIPAddr &&
                    value1 >= MIN_IP_BOX_VALUE && value1 <= MAX_IP_BOX_VALUE)
                {
                    _thirdIPAddr = value1;
                    NotifyOfPropertyChange(() => IsDirty);
                }
                NotifyOfPropertyChange(() => ThirdIPAddr);
            }
        }

        /// <summary>
        /// Gets/sets the ip address fourth ip filed string
        /// </summary>
        public string FourthIPAddr
        {
            get { return _fourthIPAddr.ToString(); }
            set
            {
                int value1;
                if (value != null && int.TryParse(value, out value1) && value1 != _fourthIPAddr &&
                    value1 >= MIN_IP_BOX_VALUE && value1 <= MAX_IP_BOX_VALUE)
                {
                    _fourthIPAddr = value1;
                    NotifyOfPropertyChange(() => IsDirty);
                }
                NotifyOfPropertyChange(() => FourthIPAddr);
            }
        }

        /// <summary>
        /// Gets/sets the port number filed string
        /// </summary>
        public string PortNumberField
        {
            get { return _portNumber.ToString(); }
            set
            {
                int value1;
                // Accepts 1 to 65535. Any other text leaves the port as it was and shows it again.
                if (value != null && int.TryParse(value, out value1) && value1 != _portNumber &&
                    value1 >= MIN_PORT_NUMBER && value1 <= MAX_PORT_NUMBER)
                {
                    _portNumber = value1;
                    NotifyOfPropertyChange(() => IsDirty);
                }
                NotifyOfPropertyChange(() => PortNumberField);
            }
        }

        /// <summary>
        /// Gets/sets/notifies if any change is made in the existing selected connection configuration
        /// </summary>
        public bool IsDirty
        {
            get
            {
                IPEndPoint ipEndpoint = GetIPAddressPortNo();
                // Dirty means the platform, the auto-scan choice or the endpoint differs from the
                // model. A null endpoint (fields not valid) counts as unchanged, so only _isForced
                // can make it dirty then.
                if (_settingsModel.PlatformSelected.Equals(PlatformSelected))
                {
                    if (_settingsModel.AutoScanSmartApp.Equals(AutoScanSmartApplication))
                    {
                        if (ipEndpoint == null || _settingsModel.AppEndPoint.Equals(ipEndpoint))
                        {
                            return _isForced;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Sets the forced is dirty.
        /// </summary>
        public void SetForcedIsDirty()
        {
            // This stays set until a connect succeeds in AcceptChanges, so the dialog counts as
            // changed even when every field matches the model.
            _isForced = true;
        }
        #endregion

        #region [ Public Methods ]

        /// <summary>
        /// Initiates Network scan for available smaart/systune applications once
        /// </summary>
        public void ScanNetwork()
        {
            _connectionManager.SendBroadcastMessage();
        }

        /// <summary>
        /// Caliburn - Handler when an event of type PMSmaartAppDiscovered is posted to the EventAggregate
        /// </summary>
        /// <param name="message">The Smaart app discovery event</param>
        public void Handle(PMSmaartAppDiscovered message)
        {
            // Apps are kept unique by address alone, so a second reply from the same address on
            // another port is dropped.
            if (message != null && message.SmaartAPI != null &&
                !DiscoveredSmaartApps.Any(d => d.Address.Equals(message.SmaartAPI.Address)))
            {
                DiscoveredSmaartApps.Add(message.SmaartAPI);
                UpdateSelectedSmaartApp();
            }
        }

        /// <summary>
        /// Handler for Ip address first field preview mouse up event, for showing integer keypad while clicking
        /// on field
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">Event Args</param>
        public void FirstIPAddr_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Handler for Ip address second field preview mouse up event, for showing integer keypad while clicking
        /// on field
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">Event Args</param>
        public void SecondIPAddr_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Handler for Ip address third field preview mouse up event, for showing integer keypad while clicking
        /// on field
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">Event Args</param>
        public void ThirdIPAddr_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Handler for Ip address fourth field preview mouse up event, for showing integer keypad while clicking
        /// on field
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">Event Args</param>
        public void FourthIPAddr_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Handler for port number field preview mouse up event, for showing integer keypad while clicking
        /// on field
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">Event Args</param>
        public void PortNumber_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, false);
        }

        /// <summary>
        /// Accepts the changes in the UI
        /// </summary>
        /// <returns>If the accept change is successful or not</returns>
        public bool AcceptChanges()
        {
            // Returns false without touching the model when nothing changed, and also when
            // validation fails below.
            if (!IsDirty)
            {
                return false;
            }
            string errorMessage = string.Empty;
            //Validate the fields
            if (!Validate(out errorMessage))
            {
                WPFMessageBox.Show("Measurement Settings", errorMessage, WPFMessageBoxButtons.Ok);
                return false;
            }

            //Set the data back to the model
            _settingsModel.PlatformSelected = PlatformSelected;

            //Save the App Endpoint orignial value 
            IPEndPoint originalEndPoint = _settingsModel.AppEndPoint;

            //Do the data conversion if not dynamic fill as required in the viewmodel
            _settingsModel.AutoScanSmartApp = AutoScanSmartApplication;
            // In auto-scan mode this is the selected app, which Validate has required to be set.
            _settingsModel.AppEndPoint = GetIPAddressPortNo();

            _connectionManager.StopBroadcastResponseListener();
            bool isConnectionSuccess = false;
            if (!_settingsModel.IsConnectionClosed)
            {
                // An open connection is dropped first, so a reconnect starts from a closed state.
                _msrmtManager.DisconnectSmaart(false);
            }

            // Reconnects when the link was closed or the address changed. A change of port alone
            // with the same address starts no connection, so that path reports failure.
            if (_settingsModel.IsConnectionClosed ||
                !originalEndPoint.Address.Equals(_settingsModel.AppEndPoint.Address))
            {
                Task<bool> connectionSuccessResult =
                    Task.Factory.StartNew(() => (_msrmtManager.ConnectAndStartCommunication()));
                // Reading Result blocks the calling (UI) thread until the connect attempt
                // finishes, so the dialog stops responding during a slow connect.
                isConnectionSuccess = connectionSuccessResult.Result;
            }

            if (isConnectionSuccess)
            {
                // Defaults are requested only after a successful connect, and _isForced is cleared
                // so the next open starts clean.
                TryClose();
                _msrmtManager.GetSmaartDefualtData();
                _isForced = false;
            }
            else
            {
                _msrmtManager.ShowConnectionFailedDialog();
                // On failure the fields go back to the local address with the default port, and
                // the model's endpoint is set to match, so the failed address is not kept.
                SetAddressPort(GetLocalIPAddress());
                _settingsModel.AppEndPoint = GetIPAddressPortNo();
            }
            // True means the changes were applied, even if the connection failed.
            return true;
        }

        /// <summary>
        /// Cancels the changes, closes the window don't change the values
        /// </summary>
        public void CancelChanges()
        {
            _connectionManager.StopBroadcastResponseListener();
            TryClose();
        }

        /// <summary>
        /// Loads the data from model.
        /// </summary>
        public void LoadDataFromModel()
        {
            //Auto Connect Settings
            _smaartAPI = _settingsModel.PlatformSelected.Equals(MeasurementPlatform.Smaart);
            _sysTuneAPI = _settingsModel.PlatformSelected.Equals(MeasurementPlatform.SysTune);

            //Ready only property initialization for the UI
            if (DiscoveredSmaartApps == null)
            {
                DiscoveredSmaartApps = new ObservableCollection<IPEndPoint>();
            }
            else
            {
                DiscoveredSmaartApps.Clear();
            }
            IsAppDiscovered = false;

            SetAddressPort(GetLocalIPAddress());

            AutoScanSmartApplication = _settingsModel.AutoScanSmartApp;

            //Manual IP Setup and stored values loading
            IPEndPoint iPEndPoint = new IPEndPoint(new IPAddress(0), 0x0000);
            if (!_settingsModel.AppEndPoint.Equals(iPEndPoint))
            {
                string[] splitAddress = _settingsModel.AppEndPoint.Address.ToString().Split('.');
                // Only IPv4 text splits into four parts. For other addresses the fields keep the
                // local address, but the endpoint is still added to the list and selected.
                if (splitAddress.Count() == 4)
                {
                    int firstIPAddr, secondIPAddr, thirdIPAddr;
                    int fourthIPAddr = 0;
                    if (int.TryParse(splitAddress[0], out firstIPAddr) &&
                        int.TryParse(splitAddress[1], out secondIPAddr) &&
                        int.TryParse(splitAddress[2], out thirdIPAddr) &&
                        int.TryParse(splitAddress[3], out fourthIPAddr))
                    {
                        // These go through the property setters, so the stored octets are
                        // range-checked. A 0 or 255 octet is refused and the local value stays in
                        // that box.
                        FirstIPAddr = firstIPAddr.ToString();
                        SecondIPAddr = secondIPAddr.ToString();
                        ThirdIPAddr = thirdIPAddr.ToString();
                        FourthIPAddr = fourthIPAddr.ToString();
                        PortNumberField = _settingsModel.AppEndPoint.Port.ToString();
                    }
                }
                DiscoveredSmaartApps.Add(_settingsModel.AppEndPoint);
                SelectedSmaartApp = _settingsModel.AppEndPoint;
            }

            NotifyOfPropertyChange(() => SmaartAPI);
            NotifyOfPropertyChange(() => SysTuneAPI);
            // _smaartAPI and _sysTuneAPI were written to the fields directly, so PlatformSelected
            // was not updated and these notifications have to be raised by hand.
            NotifyOfPropertyChange(() => IsDirty);
        }

        /// <summary>
        /// Caliburn Handler for the FileClear event when a new show file is created or existing one is closed.
        /// </summary>
        /// <param name="message">The FileClear event.</param>
        public void Handle(FileClearEvent message)
        {
            DiscoveredSmaartApps.Clear();
            SelectedSmaartApp = null;
            SetAddressPort(GetLocalIPAddress());
        }


        public bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            if (AutoScanSmartApplication)
            {
                if (SelectedSmaartApp == null || SelectedSmaartApp.Address.Equals(new IPAddress(0)))
                {
                    errorMessage = "No Smaart application discovered";
                    return false;
                }
                return true;
            }
            bool isInvalidIPEntered = true;
            bool isInvalidPortEntered = true;
            // The first octet must be at least 1 here, as in GetIPAddressPortNo.
            if (IsValidFirstIPBox() && IsValidIPBoxValue(_secondIPAddr) &&
                IsValidIPBoxValue(_thirdIPAddr) && IsValidIPBoxValue(_fourthIPAddr))
            {
                isInvalidIPEntered = false;
            }
            if (IsValidPortNumber(_portNumber))
            {
                isInvalidPortEntered = false;
            }

            //Construct the Error Message
            StringBuilder errorMessageBuilder = new StringBuilder();
            if (isInvalidIPEntered)
            {
                errorMessageBuilder.AppendLine("Invalid IP Address format");
            }
            if (isInvalidPortEntered)
            {
                errorMessageBuilder.AppendLine("Incorrect/Empty Port Number entered");
            }
            // With both parts invalid the message has two lines, each ending in a newline.
            errorMessage = errorMessageBuilder.ToString();
            return (!isInvalidIPEntered && !isInvalidPortEntered);
        }

        #endregion

        #region [ Caliburn Overrides ]

        /// <summary>
        /// Sets the data on the UI again when the shown is shown everytime, before showing it out
        /// </summary>
        /// <param name="view">The Measurement Setting window</param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            LoadDataFromModel();
        }

        /// <summary>
        /// Loses the window focus
        /// </summary>
        /// <param name="close">If the window focus is lost</param>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Losing activation stops the broadcast listener; the fields are loaded from the model
            // again when the view loads.
            _connectionManager.StopBroadcastResponseListener();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// updates the smaart platform when selected manually
        /// </summary>
        private void UpdateSelectedSmaartApp()
        {
            IsAppDiscovered = DiscoveredSmaartApps.Any();
            if (IsAppDiscovered)
            {
                // The first discovered app is always re-selected, so each new discovery reselects
                // the first entry and replaces any manual choice.
                SelectedSmaartApp = DiscoveredSmaartApps.First();
            }
            NotifyOfPropertyChange(() => IsAppDiscovered);
        }

        /// <summary>
        /// Returns a collection of IP Address and Port no, if any of them not set returns null
        /// </summary>
        /// <returns>IP endpoint address for TCP connection</returns>
        private IPEndPoint GetIPAddressPortNo()
        {
            if (AutoScanSmartApplication)
            {
                // In auto-scan mode the endpoint is just the selection, which may be null, and the
                // typed fields are ignored.
                return SelectedSmaartApp;
            }
            IPEndPoint endpoint = null;

            if (!IsValidFirstIPBox() || !IsValidIPBoxValue(_secondIPAddr) ||
                !IsValidIPBoxValue(_thirdIPAddr) || !IsValidIPBoxValue(_fourthIPAddr))
            {
                return endpoint;
            }
            string ipAddress = String.Format("{0}.{1}.{2}.{3}", FirstIPAddr, SecondIPAddr, ThirdIPAddr, FourthIPAddr);
            IPAddress parsedIPAddr = null;
            if (IPAddress.TryParse(ipAddress, out parsedIPAddr))
            {
                endpoint = new IPEndPoint(parsedIPAddr, _portNumber);
                return endpoint;
            }
            return endpoint;
        }

        /// <summary>
        /// Validates the first ip box field
        /// </summary>
        /// <returns>If it is a valid Valid IP Box value or not</returns>
        private bool IsValidFirstIPBox()
        {
            if (_firstIPAddr <= MAX_IP_BOX_VALUE && _firstIPAddr >= MIN_PORT_NUMBER)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validates all the ip box field(First ip box is not included)
        /// </summary>
        /// <returns>If it is a valid Valid IP Box value or not</returns>
        private bool IsValidIPBoxValue(int ipFieldVal)
        {
            if (ipFieldVal <= MAX_IP_BOX_VALUE && ipFieldVal >= MIN_IP_BOX_VALUE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validates the port number field
        /// </summary>
        /// <returns>If it is a valid Valid Port number or not</returns>
        private bool IsValidPortNumber(int portNumber)
        {
            if (portNumber <= MAX_PORT_NUMBER && portNumber >= MIN_PORT_NUMBER)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the address and port in the respective fileds
        /// </summary>
        /// <param name="ipAddress">The ip address</param>
        private void SetAddressPort(IPAddress ipAddress)
        {
            if (ipAddress != null)
            {
                string[] splitAddress = ipAddress.ToString().Split('.');
                if (splitAddress.Count() == 4)
                {
                    int firstIPAddr, secondIPAddr, thirdIPAddr;
                    int fourthIPAddr = 0;
                    if (int.TryParse(splitAddress[0], out firstIPAddr) &&
                        int.TryParse(splitAddress[1], out secondIPAddr) &&
                        int.TryParse(splitAddress[2], out thirdIPAddr) &&
                        int.TryParse(splitAddress[3], out fourthIPAddr))
                    {
                        FirstIPAddr = firstIPAddr.ToString();
                        SecondIPAddr = secondIPAddr.ToString();
                        ThirdIPAddr = thirdIPAddr.ToString();
                        FourthIPAddr = fourthIPAddr.ToString();
                        // The port is always reset to 26000 here, replacing whatever was shown
                        // before.
                        PortNumberField = "26000";
                        return;
                    }
                }
            }
            // Without a usable local IPv4 address every field, port included, is zeroed.
            // GetIPAddressPortNo then yields null, because the first octet must be at least 1.
            _firstIPAddr = _secondIPAddr = _thirdIPAddr = _fourthIPAddr = _portNumber = 0;
            NotifyOfPropertyChange(() => FirstIPAddr);
            NotifyOfPropertyChange(() => SecondIPAddr);
            NotifyOfPropertyChange(() => ThirdIPAddr);
            NotifyOfPropertyChange(() => FourthIPAddr);
            NotifyOfPropertyChange(() => PortNumberField);
        }

        /// <summary>
        /// Gets the local ip address
        /// </summary>
        /// <returns>The Ip address of the machine, If not physically connected to network returns null</returns>
        private IPAddress GetLocalIPAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            // Takes the first IPv4 address the host reports, which with several adapters may not
            // be the one facing the measurement network. Returns null when there is none.
            return host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
        }

        /// <summary>
        /// Updates the platform type as required
        /// </summary>
        private void UpdatePlatformType()
        {
            // Any state where SmaartAPI is false, including both false, counts as SysTune.
            if (SmaartAPI)
            {
                PlatformSelected = MeasurementPlatform.Smaart;
            }
            else
            {
                PlatformSelected = MeasurementPlatform.SysTune;
            }
        }

        #endregion
    }
}
