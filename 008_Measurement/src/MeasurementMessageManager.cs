using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using System.Net;
using Utilities;

namespace Measurement
{
    /// <summary>
    /// Holds the group list and the active spec and transfer groups, turns user actions into SAPI
    /// requests through the connection manager, and tears all of it down when measurement mode is
    /// left or a file is cleared.
    /// </summary>
    public class MeasurementMessageManager : IMeasurementMessageManager, IHandleModeChanged<IModeLeavingMessage>, IHandle<FileClearEvent>
    {
        #region --- Fields ---

        private readonly IEventAggregator _events;
        private readonly ISAPIConnectionManager _commManager;
        private readonly IMeasurementSettingModel _settingsModel;
        private readonly IStateMachine _stateMachine;
        private IList<IMeasurementGroup> _msrmtGroups;
        private IMeasurementGroup _activeSpecGroup;
        private IMeasurementGroup _activeXferGroup;
        private SAPI_BAND _specBand;
        private bool _isLiveMsrmtOff;
        private SAPI_AVERAGE _averaging;
        private System.Threading.CancellationTokenSource _sigGenStatusLoopCancelToken;

        #endregion

        #region --- Constructors ---

        public MeasurementMessageManager(IEventAggregator events, ISAPIConnectionManager commManager, IMeasurementSettingModel settingsModel, IStateMachine stateMachine)
        {
            // Every dependency is checked here so that later members can use them without null
            // checks.
            GuardClause.Confirm("MeasurementMessageManager c'tor", events, commManager, settingsModel, stateMachine);

            _msrmtGroups = new List<IMeasurementGroup>();
            _events = events;
            _commManager = commManager;
            _settingsModel = settingsModel;
            _stateMachine = stateMachine;
            // The band starts at one-over-fraction until a caller sets another value through
            // SpecBand.
            _specBand = SAPI_BAND.OneOverFraction;
            _isLiveMsrmtOff = false;

            // init communication time-out for measurement
            MsrmtTimeoutInterval = 40;

            // The subscription ties this manager to the measurement workflow; the mode-leaving
            // handler below relies on it to shut the link down.
            _stateMachine.Subscribe(this, PMMainWorkflow.Measurement);
        }

        #endregion

        #region --- Public Properties ---

        /// <summary>
        /// Gets all gruop  where every group is a list of measurement channels
        /// </summary>
        public IEnumerable<IMeasurementGroup> MsrmtGroups
        {
            get { return _msrmtGroups; }
        }

        /// <summary>
        /// Return the active specification-based group
        /// </summary>
        public IMeasurementGroup ActiveSpecGroup
        {
            get { return _activeSpecGroup; }
        }

        /// <summary>
        /// Returns the active transfer-function group
        /// </summary>
        public IMeasurementGroup ActiveXferGroup
        {
            get { return _activeXferGroup; }
        }

        /// <summary>
        /// Gets or sets the command can be sent before connection reset .
        /// </summary>
        public int MsrmtTimeoutInterval { get; set; }

        /// <summary>
        /// Gets the account user to send current mode for measureent (spec/ XFER mode )
        /// </summary>
        public SAPI_GROUP_TYPE SelectedMeasurementType
        {
            get
            {
                // Falls back to Xfer when no measurement-show mode matches, so a request made
                // outside the show modes asks for transfer-function groups.
                SAPI_GROUP_TYPE selectedMeasureentType = SAPI_GROUP_TYPE.Xfer;
                if (this._stateMachine.IsInMode(PMMeasurementShow.NormalXferMode) || this._stateMachine.IsInMode(PMMeasurementShow.ReverseXfer))
                {
                    selectedMeasureentType = SAPI_GROUP_TYPE.Xfer;
                }
                else if (this._stateMachine.IsInMode(PMMeasurementShow.Spectrum))
                {
                    selectedMeasureentType = SAPI_GROUP_TYPE.Spec;
                }

                return selectedMeasureentType;
            }
        }

        /// <summary>
        /// Gets or sets the selected spec-band value
        /// </summary>
        public SAPI_BAND SpecBand
        {
            get
            {
                return this._specBand;
            }
            set
            {
                this._specBand = value;
            }
        }

        /// <summary>
        /// Gets the mode that is selected
        /// </summary>
        public SAPI_DATA_TYPE TransferDataInput
        {
            get
            {
                // Normal transfer mode reads independent data and reverse transfer reads dependent
                // data; any other mode falls back to independent.
                if (this._stateMachine.IsInMode(PMMeasurementShow.NormalXferMode))
                {
                    return SAPI_DATA_TYPE.Independent;
                }
                else if (this._stateMachine.IsInMode(PMMeasurementShow.ReverseXfer))
                {
                    return SAPI_DATA_TYPE.Dependent;
                }

                return SAPI_DATA_TYPE.Independent;
            }
        }

        /// <summary>
        /// Gets a value to show the value of live on/off measurement 
        /// </summary>
        public bool IsLiveMsrmtOff
        {
            get { return _isLiveMsrmtOff; }
            set
            {
                if (_isLiveMsrmtOff != value)
                {
                    _isLiveMsrmtOff = value;
                }
            }
        }

        /// <summary>
        /// Get averaing value for graph 
        /// </summary> 
        public SAPI_AVERAGE Averaging
        {
            get { return _averaging; }
        }

        /// <summary>
        /// Ask comm manager to lunch connection with smaart
        /// </summary>
        /// <returns></returns>
        public bool ConnectAndStartCommunication()
        {
            return StartSAPICommunication();
        }

        /// <summary>
        /// production  a new measurment group
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IMeasurementGroup CreateMeasurementGroup(string name)
        {
            return new MeasurementGroup(name);
        }

        /// <summary>
        /// production  a new measurment param
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IMeasurementParam CreateMeasurementParam(string name)
        {
            return new MeasurementParam(name, _events);
        }

        public bool AddMeasurementGroup(IMeasurementGroup newGroup)
        {
            // Group names must be unique and not blank, because every lookup by name returns the
            // first match.
            if (newGroup != null
                && !string.IsNullOrWhiteSpace(newGroup.Name)
                && !_msrmtGroups.Any(d => d.Name.Equals(newGroup.Name)))
            {
                _msrmtGroups.Add(newGroup);
                _events.Publish(new MeasurementGroupAdded() { MsrmtGroup = newGroup });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add measurement channel 
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="newParam"></param>
        /// <returns></returns>
        public bool AddMeasurementChannel(string groupName, IMeasurementParam newParam)
        {
            IMeasurementGroup msrmtGroup;
            if (!FindGroupByName(groupName, out msrmtGroup))
            {
                return false;
            }

            // The group itself rejects null, blank-named or duplicate channels, so the added event
            // is only published for a channel that was really added.
            bool res = msrmtGroup.AddChannel(newParam);
            if (res)
            {
                _events.Publish(new MeasurementChannelAdded() { MsrmtGroup = msrmtGroup, MsrmtChannel = newParam });
                return true;
            }
            return false;
        }

        public bool RemoveMeasurementChannel(string groupName, IMeasurementParam toBeRemovedParam)
        {
            IMeasurementGroup msrmtGroup;
            if (!FindGroupByName(groupName, out msrmtGroup))
            {
                return false;
            }

            // No removal event is published here, unlike the add path.
            return msrmtGroup.RemoveChannel(toBeRemovedParam);
        }

        /// <summary>
        /// Remove all measurement channels related to a specific group name
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool RemoveGroupChannels(string groupName)
        {
            IMeasurementGroup msrmtGroup;
            if (!FindGroupByName(groupName, out msrmtGroup))
            {
                return false;
            }
            // Returns false both for an unknown group and for a group that already has no
            // channels.
            return msrmtGroup.ClearAllChannels();
        }

        /// <summary>
        /// Change the status of specific measurment channel to playing 
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="channelName"></param>
        /// <param name="isPlaying"></param>
        /// <returns></returns>
        public bool SetRunningMeasurementChannel(string groupName, string channelName, bool isPlaying)
        {
            IMeasurementGroup msrmtGroup;
            if (!FindGroupByName(groupName, out msrmtGroup))
            {
                return false;
            }

            IMeasurementParam channel = msrmtGroup.FindChannelByName(channelName);
            if (channel == null)
            {
                return false;
            }
            // SetRunningStatus publishes the running-status change, so listeners hear about it
            // without a separate call here.
            channel.SetRunningStatus(isPlaying);
            return true;
        }

        public bool UpdateMeasuremntChannel(IMeasurementParam toBeUpdatedParam)
        {
            return true;
        }

        public bool UpdateActiveSpecGroup(string name)
        {
            IMeasurementGroup activeSpecGroup;
            // Checking for blank names first keeps FindGroupByName from being reached with a null
            // name.
            if (!string.IsNullOrWhiteSpace(name) && this.FindGroupByName(name, out activeSpecGroup))
            {
                _activeSpecGroup = activeSpecGroup;
                _events.Publish(new MsrmtActiveGroupChanged() { IsSpec = true });
                return true;
            }
            return false;
        }

        public bool UpdateActiveXferGroup(string name)
        {
            IMeasurementGroup activeTransferGroup;
            if (!string.IsNullOrWhiteSpace(name) && this.FindGroupByName(name, out activeTransferGroup))
            {
                _activeXferGroup = activeTransferGroup;
                _events.Publish(new MsrmtActiveGroupChanged() { IsSpec = false });
                return true;
            }
            return false;
        }

        public bool ClealAllGroups()
        {
            // The event is published even when the list was already empty, so listeners always get
            // a reset.
            _msrmtGroups.Clear();
            _events.Publish(new MsrmtGroupsCleared());
            return true;
        }

        /// <summary>
        /// Request group from smaart depend on the measurement type
        /// if measurment type is spec-> group spec will be sent
        /// </summary>
        public void RequestMeasurementGroups()
        {
            if (this.SelectedMeasurementType == SAPI_GROUP_TYPE.Xfer)
            {
                RequestXferFunGroup();
            }
            else
            {
                RequestSpecGroup();
            }
        }

        /// <summary>
        /// Construct spec group request and ask connection manager to send the request messege
        /// </summary>
        /// <returns></returns>
        public bool RequestSpecGroup()
        {
            SAPICmdGroupGetNames req = new SAPICmdGroupGetNames();
            req.GroupTypeInput = SAPI_GROUP_TYPE.Spec;
            // The transfer-group request uses the same command id and differs only by group type.
            bool isSent = _commManager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupGetNames, req);
            return isSent;
        }

        /// <summary>
        /// Construct xfer group request and ask connection manager to send the request messege
        /// </summary>
        /// <returns></returns>
        public bool RequestXferFunGroup()
        {
            SAPICmdGroupGetNames req = new SAPICmdGroupGetNames();
            req.GroupTypeInput = SAPI_GROUP_TYPE.Xfer;
            bool isSent = _commManager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupGetNames, req);
            return isSent;
        }

        /// <summary>
        /// Send group status messege  for each group 
        /// </summary>
        public bool RequestAllGroupStatus()
        {
            // The list is copied so that groups added or cleared while requests go out do not
            // disturb this loop.
            List<IMeasurementGroup> groups = this.MsrmtGroups.ToList();
            if (groups.Count > 0)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    this.RequestGroupStatus(groups[i].GroupType, groups[i].Name);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Construct  group status  request with the correct group type 
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool RequestGroupStatus(SAPI_GROUP_TYPE groupType, string groupName)
        {
            SAPICmdGroupGetStatus req = new SAPICmdGroupGetStatus();
            req.GroupTypeInput = groupType;
            req.GroupNameInput = groupName;
            //Send messege with false value of eedt result
            bool isSent = _commManager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupGetStatus, req, false);
            return isSent;
        }

        /// <summary>
        ///  Construct  group current  request with the correct group type  
        /// </summary>
        /// <param name="groupType"></param>
        /// <returns></returns>
        public bool RequestActiveGroup(SAPI_GROUP_TYPE groupType)
        {
            SAPICmdGroupGetCurrent req = new SAPICmdGroupGetCurrent();
            req.GroupTypeInput = groupType;
            //Send messege with false value of eedt result
            bool isSent = _commManager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupGetCurrent, req, false);
            return isSent;
        }

        /// <summary>
        ///  Set the active group name and send it to smaart
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool SetActiveMeasGroup(SAPI_GROUP_TYPE groupType, string groupName)
        {
            // A null or empty name sends nothing and returns false.
            if (!string.IsNullOrEmpty(groupName))
            {
                SAPICmdGroupSetCurrent req = new SAPICmdGroupSetCurrent();
                req.GroupTypeInput = groupType;
                req.CurrentGroupNameInOut = groupName;
                //Send messege with false value of eedt result
                bool isSent = _commManager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupSetCurrent, req, false);
                return isSent;
            }
            return false;
        }

        /// <summary>
        /// Send transfer channel status request for selected group and name
        /// </summary>
        /// <param name="group"></param>
        /// <param name="channel"></param>
        public void RequestXferChannelStatus(IMeasurementGroup group, IMeasurementParam channel)
        {
            // A missing group or channel is silently ignored; no request goes out.
            if (group == null || channel == null)
            {
                return;
            }

            SAPICmdMeasGetStatus req = new SAPICmdMeasGetStatus();
            req.GroupTypeInput = SAPI_GROUP_TYPE.Xfer;
            req.GroupNameInput = group.Name;
            // The channel is addressed by its display name, which is also the key AddChannel keeps
            // unique within a group.
            req.MeasNameInput = channel.DisplayName;
            _commManager.SendSmaartRequest(req.CommandID, req, false);
        }

        /// <summary>
        ///  Send spec channel status request for selected group and name
        /// </summary>
        /// <param name="group"></param>
        /// <param name="channel"></param>
        public void RequestSpecChannelStatus(IMeasurementGroup group, IMeasurementParam channel)
        {
            if (group == null || channel == null)
            {
                return;
            }

            SAPICmdMeasGetStatus req = new SAPICmdMeasGetStatus();
            req.GroupTypeInput = SAPI_GROUP_TYPE.Spec;
            req.GroupNameInput = group.Name;
            req.MeasNameInput = channel.DisplayName;
            _commManager.SendSmaartRequest(req.CommandID, req, false);
        }

        /// <summary>
        /// Send request for signal generator status
        /// </summary>
        public void RequestSignalGeneratorStatus()
        {
            SAPICmdGeneratorGetStatus req = new SAPICmdGeneratorGetStatus();
            // This is called once a second from the background status loop, so it runs on a worker
            // thread.
            _commManager.SendSmaartRequest(req.CommandID, req, true);
        }

        /// <summary>
        /// Send request to start signal generator
        /// </summary>
        public void StartSignalGenerator()
        {
            SAPICmdGeneratorStart req = new SAPICmdGeneratorStart();
            _commManager.SendSmaartRequest(req.CommandID, req);
        }

        /// <summary>
        /// Send request to stop signal generator
        /// </summary>
        public void StopSignalGenerator()
        {
            SAPICmdGeneratorStop req = new SAPICmdGeneratorStop();
            _commManager.SendSmaartRequest(req.CommandID, req);
        }

        /// <summary>
        ///  Send request to set signal generator level to the new value (send by the user )
        /// </summary>
        /// <param name="newValue"></param>
        public void ChangeSignalGeneratorLevel(float newValue)
        {
            SAPICmdGeneratorSetLevel req = new SAPICmdGeneratorSetLevel();
            req.InputGain = newValue;
            _commManager.SendSmaartRequest(req.CommandID, req);
        }

        public void FindDelay(string measName)
        {
            SAPICmdDelayFind req = new SAPICmdDelayFind();
            req.MeasNameInput = measName;
            _commManager.SendSmaartRequest(req.CommandID, req);
        }

        public void SetDelay(string measName, float delayToSet)
        {
            SAPICmdDelaySet req = new SAPICmdDelaySet();
            req.MeasNameInput = measName;
            req.DelayInOut = delayToSet;
            _commManager.SendSmaartRequest(req.CommandID, req);
        }

        /// <summary>
        /// Send request to set averaging value to the new value (send by the user )
        /// </summary>
        /// <param name="newAverage"></param>
        public void SendAverageVal(IMeasurementGroup groupInfo, string selectedChannelname, SAPI_AVERAGE newAverage)
        {
            // Nothing is sent while the value equals the last one stored by SetAverageVal, so
            // repeating the current averaging causes no traffic.
            if (groupInfo != null && !this.Averaging.Equals(newAverage))
            {
                SAPICmdAvgSet req = new SAPICmdAvgSet();
                req.MeasName = selectedChannelname;
                req.AverageVal = newAverage;
                req.GroupType = groupInfo.GroupType;
                _commManager.SendSmaartRequest(req.CommandID, req);
            }
        }

        /// <summary>
        /// Apply new averaging value
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="newValue">averaging new value</param>
        public void SetAverageVal(SAPI_GROUP_TYPE groupType, SAPI_AVERAGE newValue)
        {
            // Stores the value and publishes a change only when it actually differs, so listeners
            // see no duplicate events.
            if (!this.Averaging.Equals(newValue))
            {
                this._averaging = newValue;
                this._events.Publish(new MeasurementAveragingChanged() { GroupType = groupType, AvgValue = _averaging });
            }
        }

        /// <summary>
        /// Send request to capture trace 
        /// </summary>
        /// <param name="selectedChannel"></param>
        /// <param name="traceName"></param>
        public void CaptureTrace(IMeasurementParamViewModel selectedChannel, string traceName)
        {
            if (selectedChannel != null && selectedChannel.ChannelInfo != null && !string.IsNullOrWhiteSpace(traceName))
            {
                SAPICmdTraceCapture req = new SAPICmdTraceCapture();
                // Trace capture always uses the transfer parameter type, whatever kind of group
                // the channel belongs to.
                req.ParamTypeInput = SAPI_GROUP_TYPE.Xfer;
                req.MeasNameInput = selectedChannel.ChannelInfo.Name;
                req.CapTraceNameInput = traceName;
                _commManager.SendSmaartRequest(req.CommandID, req);
            }
        }

        /// <summary>
        /// retrieve group by name from the current group list (for a clicked group/ selected group
        /// </summary>
        public bool FindGroupByName(string groupName, out IMeasurementGroup group)
        {
            group = null;
            // Trim is called before the blank check, so a null name throws here instead of
            // returning false.
            groupName = groupName.Trim();
            if (string.IsNullOrWhiteSpace(groupName))
            {
                return false;
            }

            // The match is exact and case-sensitive after trimming the argument; stored names are
            // not trimmed.
            var group_ = _msrmtGroups.FirstOrDefault(d => d.Name.Equals(groupName));
            if (group_ == null)
            {
                return false;
            }

            group = group_;
            return true;
        }

        /// <summary>
        /// handle events on mode changed 
        /// </summary>
        /// <param name="message"></param>
        public void Handle(IModeLeavingMessage message)
        {
            // Only leaving the measurement workflow closes the link; leaving any other mode is
            // ignored.
            if (message.CallingMode.Equals(PMMainWorkflow.Measurement))
            {
                //shut down measurement connection 
                DisconnectSmaart(isExitingMsrmtMode: true);
            }
        }

        /// <summary>
        /// Disconnect Smaart measurement system (stop sending)
        /// </summary>
        public void DisconnectSmaart(bool isExitingMsrmtMode = false)
        {
            this.StopSAPICommunication(isExitingMsrmtMode);
        }

        /// <summary>
        /// Clear process when new file open 
        /// </summary>
        /// <param name="message"></param>
        public void Handle(FileClearEvent message)
        {
            //Stop connection on file clear event
            this.DisconnectSmaart();
        }

        /// <summary>
        /// setup/ requests (groups/group status...)
        /// </summary>
        public void GetSmaartDefualtData()
        {
            // Nothing is requested unless a connection was opened; the mode moves to Connected
            // before requests go out.
            if (!_settingsModel.IsConnectionClosed)
            {
                _stateMachine.ChangeMode(PMMsrmtConnectionStatus.Connected);

                //requests measurements
                RequestMeasurementGroups();

                //send request for signal generator status
                RequestSignalGeneratorStatus();
            }
        }

        #endregion

        #region methodes ( message show/ private methodes)

        public void ShowConnectionFailedDialog()
        {
            WPFMessageBox.Show("Smaart connection",
                "Smaart connection failed to setup ." + Environment.NewLine +
                " Please try again" + Environment.NewLine,
                WPFMessageBoxButtons.OK, WPFMessageBoxImage.Stop);
        }

        /// <summary>
        /// Handle comm manager stop task, reset measurement  and remove current signal 
        /// </summary>
        /// <param name="isExitingMode"></param>
        private void StopSAPICommunication(bool isExitingMode = false)
        {
            // The connection is marked closed first, then groups and active selections are
            // dropped, so a default-data request made afterwards does nothing.
            this._settingsModel.IsConnectionClosed = true;
            this.ClealAllGroups();
            this._activeSpecGroup = null;
            this._activeXferGroup = null;

            if (_sigGenStatusLoopCancelToken != null)
            {

                // Cancelling stops the status loop after its current one-second sleep at most.
                _sigGenStatusLoopCancelToken.Cancel();
            }
            this._commManager.CloseSmaartComm();
            _events.Publish(new ResetMsrmtControlPanel { IsExitingMsrmtMode = isExitingMode });
        }

        /// <summary>
        /// Handle send request to smaart to setup connection , retrieve default data...
        /// </summary>
        /// <returns></returns>
        private bool StartSAPICommunication()
        {
            if (this.SetupAndSendRequests())
            {
                // An earlier token source is cancelled before being dropped here.
                if (_sigGenStatusLoopCancelToken != null)
                {
                    _sigGenStatusLoopCancelToken.Cancel();
                    _sigGenStatusLoopCancelToken = null;
                }
                _sigGenStatusLoopCancelToken = new System.Threading.CancellationTokenSource();
                System.Threading.CancellationToken ct = _sigGenStatusLoopCancelToken.Token;
                // The token is passed both to the task and to the loop, so a cancel made before
                // the task starts stops it from starting at all.
                System.Threading.Tasks.Task.Factory.StartNew(() => StartSignalGeneratorStatusLoop(ct), ct);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send signal generator status request within 1 second intervals  
        /// </summary>
        private void StartSignalGeneratorStatusLoop(System.Threading.CancellationToken ct)
        {
            // Polls about once a second until cancelled; each pass sends one generator status
            // request.
            while (!ct.IsCancellationRequested)
            {
                this.RequestSignalGeneratorStatus();
                System.Threading.Thread.Sleep(new TimeSpan(0, 0, 1)); //wait for 1sec
            }
        }

        /// <summary>
        /// Start connection with smaart with comm 
        /// </summary>
        /// <returns></returns>
        private bool SetupAndSendRequests()
        {
            if (this._settingsModel.AppEndPoint.Address.Equals(new IPAddress(0)))
            {
                return false;
            }

            // MsrmtTimeoutInterval, set to 40 in the constructor, is handed to the connection
            // manager as the limit.
            if (this._commManager.OpenSmaartComm(this._settingsModel.AppEndPoint.Address, this._settingsModel.AppEndPoint.Port, this.MsrmtTimeoutInterval))
            {
                this._settingsModel.IsConnectionClosed = false;
                return true;
            }

            return false;
        }

        #endregion
    }
}
