/*
 * Drives one measurement channel in the UI: it starts and stops the measurement, polls for graph
 * data while the channel is selected and playing, and keeps the channel delay in step with the
 * backend. Commands go out through the connection manager, and replies come back as
 * event-aggregator messages that are filtered by channel name. A System.Timers.Timer fires
 * GetDataTimerTick on its own thread, and each tick sends a data request only when selection, play
 * state and the _canRequestMeasData flag all allow it. The instance subscribes to the aggregator
 * in its constructor, so Dispose must run to unsubscribe it and release the timer.
 */
namespace Measurement
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Drawing;
    using System.Windows.Input;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Measurement.Messages;
    using PMComponents.Interfaces;
    using Utilities;
    using static Utilities.WPFMessageBox;
    using PMComponents.ViewModels;
    using System.Linq;
    using System.Timers;
    using PMComponents.Controls;
    using System.Collections.Concurrent;
    using EventLog;
    using PMComponents;
    public class MeasurementParamViewModel : MeasurementChannelBaseViewModel, IMeasurementParamViewModel,
                                   IHandle<MsrmtRunningStatusChangedEvent>, IHandle<StartMeasMsgReply>, IHandle<StopMeasMsgReply>,
                                   IHandle<UpdateMsrmtDisplayGraph>, IHandle<MeasurementSetDelayReply>, IHandle<MsrmtSetDelayFromNetwork>, IDisposable
    {
        #region Private Members

        private bool _isSelected;
        private bool _isPlayChannel;
        /// <summary>
        /// Set to true on selection, on play and on each UpdateMsrmtDisplayGraph message; set to
        /// false on stop. Timer ticks send a request only while it is true.
        /// </summary>
        private bool _canRequestMeasData;
        private readonly IMeasurementParam _model;
        private readonly ISAPIConnectionManager _commManager;
        private readonly IMeasurementFindDelayViewModel _findDelayViewModel;
        private Timer _sendDataRequestTimer;
        /// <summary>
        /// Re-entrancy flag for GetDataTimerTick: a tick that arrives while an earlier tick is
        /// still inside SendRequest returns without doing anything.
        /// </summary>
        private bool _stillWorking = false;
        private readonly IEventAggregator _events;
        #endregion Private Members

        #region constructor

        public MeasurementParamViewModel(IMeasurementParam           model,
                                         ISAPIConnectionManager      commManager,
                                         IStateMachine               stateMachine,
                                         IMeasurementMessageManager  msrmtManager,
                                         IMeasurementSettingModel    msrmtSettingsModel,
                                         IWindowGovernor             windowGovernor,
                                         IEQTuningPanelViewModel     eqTuningPanelVM,
                                         IMeasurementFindDelayViewModel findDelayViewModel,
                                         IChannelTraceInfoViewModel  channelInfoViewModel,
                                         IEventAggregator            events,
                                         System.Windows.Media.Color  color,
                                         IMeasurementInfo            measurementInfo)
                                         :base(msrmtManager, msrmtSettingsModel, stateMachine, windowGovernor, eqTuningPanelVM, channelInfoViewModel)
        {
            GuardClause.Confirm("MeasurementParamViewModel c'tor", model, commManager, windowGovernor, findDelayViewModel, events, color);

            _model              = model;
            _commManager        = commManager;
            _findDelayViewModel = findDelayViewModel;
            _events             = events;
            // Subscribing here means this instance receives every message type it handles until
            // Dispose unsubscribes it.
            _events.Subscribe(this);

            //Create the channel information object
            this.ChannelInfo = new MeasChannelInfo(model);
            //Initialize channel with default settings or from measurement info object
            Initialize(color);
            // Set after Initialize, so the model's group name is what remains on ChannelInfo.
            ChannelInfo.GroupName = model.GroupName;

            //Has Measurement Info been sent from the model
            if (measurementInfo != null)
            {
                // Settings passed in from outside override the defaults applied by Initialize.
                UpdateInfo(measurementInfo);
            }

            // The interval is read once, here. Later changes to _msrmtManager.MsrmtTimeoutInterval
            // (for example from the settings screen) do not reach a timer that already exists.
            _sendDataRequestTimer = new Timer(_msrmtManager.MsrmtTimeoutInterval); 		
            _sendDataRequestTimer.Elapsed += new ElapsedEventHandler(GetDataTimerTick);
            MouseDoubleClickCommand = new RelayCommand(param => this.OnMouseDoubleClick());
        }

        /// <summary>
        /// Copies color, line thickness, offset and inversion onto ChannelInfo, writing only the
        /// values that differ so unchanged properties are not reassigned. Offset is compared with
        /// Equals instead of !=.
        /// </summary>
        private void UpdateInfo(IMeasurementInfo measurementInfo)
        {
            if (measurementInfo.Color != ChannelInfo.Color)
            {
                ChannelInfo.Color = measurementInfo.Color;
            }
            if (measurementInfo.GraphLineThickness != ChannelInfo.GraphLineThickness)
            {
                ChannelInfo.GraphLineThickness = measurementInfo.GraphLineThickness;
            }
            if (!measurementInfo.Offset.Equals(ChannelInfo.Offset))
            {
                ChannelInfo.Offset = measurementInfo.Offset;
            }
            if(measurementInfo.IsInverted != ChannelInfo.IsInverted)
            {
                ChannelInfo.IsInverted = measurementInfo.IsInverted;
            }
        }

        #endregion constructor

        #region Public Members

        /// <summary>
        /// cleans up data
        /// </summary>
        public void Dispose()
        {
            // The handler is detached before the timer is disposed, so a tick that is already
            // queued cannot run on this instance afterwards.
            if (_events != null)
            {
                _events.Unsubscribe(this);
            }
            if (_sendDataRequestTimer != null)
            {
                _sendDataRequestTimer.Elapsed -= GetDataTimerTick;
                _sendDataRequestTimer.Dispose();
            }
        }

        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Selecting the channel stops any running poll, sends one forced data request at
                // once so the graph fills without waiting a full interval, and then restarts the
                // timer. Deselecting stops polling and publishes ClearMsrmtGraph so the plot is
                // emptied.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (value)
                    {
                        _canRequestMeasData = true;
                        this.CancelIfGetDataRunning();
                        SendRequest(true);
                        this.StartGetDataThread();
                    }
                    else
                    {
                        this.CancelIfGetDataRunning();
                        _events.Publish(new ClearMsrmtGraph { MeasName = ChannelInfo.Name, GroupType = _model.GroupType });
                    }
                }
                // These notifications are raised even when the value did not change, because
                // IsFindDelayVisible and IsPlayChannel bindings depend on selection.
                OnPropertyChanged("IsFindDelayVisible");
                OnPropertyChanged("IsPlayChannel");
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsPlaying
        {
            get { return _model.IsPlaying; }
        }

        /// <summary>
        /// Will the Find Delay button be visible
        /// </summary>
        public bool IsFindDelayVisible
        {
            get
            {
                // Example: a selected channel of type DUET shows the button; the same channel
                // unselected, or a selected channel of any other type, hides it.
                return IsSelected && _model.MeasurementType == SAPI_MEAS_TYPE.DUET;
            }
        }

        /// <summary>
        /// Gets the group type for this channel
        /// </summary>
        public override SAPI_GROUP_TYPE GroupType
        {
            get { return _model.GroupType; }
            set
            {
                if (value != _model.GroupType)
                {
                    _model.GroupType = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the value that indicates whether the measurement should be measuring.
        /// </summary>
        public bool IsPlayChannel
        {
            get
            {
                return _isPlayChannel;
            }
            set
            {
                if (value != _isPlayChannel)
                {
                    // Going through the setter sends a real start or stop command. Backend status
                    // updates in Handle(MsrmtRunningStatusChangedEvent) write the field directly
                    // so they do not echo a command back.
                    if (value)
                    {
                        this.PlayMeasurement();
                        this.IsHideGraph = false;
                    }
                    else
                    {
                        this.StopMeasurement();
                        this.IsHideGraph = true;
                    }

                    this.OnPropertyChanged("IsPlayChannel");
                }
            }
        }
        
        
        public override bool IsHideGraph
        {
            get { return _isHideGraph; }
            set
            {
                if (value != _isHideGraph)
                {
                    _isHideGraph = value;
                    this.OnPropertyChanged("IsHideGraph");
                }
            }
        }

        /// <summary>
        /// Gets/sets the measurement data for RTA
        /// </summary>
        public RectangleF[] RTAGraphData { get; set; }


        /// <summary>
        /// Nothing happens if the model already reports the channel as playing. Otherwise the poll
        /// timer restarts before the start command goes out, and the data flag is raised last.
        /// </summary>
        public void PlayMeasurement()
        {
            if (!_model.IsPlaying)
            {
                this.CancelIfGetDataRunning();
                this.StartGetDataThread();
                SAPICmdMeasStart request = new SAPICmdMeasStart();
                request.GroupTypeInput = _model.GroupType;
                request.MeasNameInput = ChannelInfo.Name;
                _commManager.SendSmaartRequest(request.CommandID, request, true);
                _canRequestMeasData = true;
            }
        }

        /// <summary>
        /// The stop command is sent only while the model reports the channel as playing, but
        /// ClearMsrmtGraph is published in every case, so the graph is emptied even when the
        /// channel was already stopped.
        /// </summary>
        public void StopMeasurement()
        {
            if (_model.IsPlaying)
            {
                this.CancelIfGetDataRunning();
                SAPICmdMeasStop request = new SAPICmdMeasStop();
                request.GroupTypeInput = _model.GroupType;
                request.MeasNameInput = ChannelInfo.Name;
                _commManager.SendSmaartRequest(request.CommandID, request, true);
                _canRequestMeasData = false;
            }
            _events.Publish(new ClearMsrmtGraph { MeasName = ChannelInfo.Name, GroupType = _model.GroupType });
        }

        public float MeasurementDelay
        {
            get { return _model.Delay; }
            // The setter does not write the model. It asks the manager to set the delay, and
            // _model.Delay changes only when a MeasurementSetDelayReply or
            // MsrmtSetDelayFromNetwork message for this channel arrives, which also raises the
            // change notification.
            set
            {
                if (_model.Delay != value)
                {
                    _msrmtManager.SetDelay(ChannelInfo.Name, value);
                }
            }
        }

        /// <summary>
        /// When the channel is not selected, the user is told to select it and nothing else
        /// happens. Otherwise the find-delay dialog is prepared for this channel's name, and its
        /// measured delay is applied only when the dialog returns true and the user asked for the
        /// delay to be inserted.
        /// </summary>
        public void FindDelay()
        {
            if (!IsSelected)
            {
                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, "Please select the channel first", WPFMessageBoxButtons.OK);
            }
            if (IsSelected)
            {
                _findDelayViewModel.Initialize(ChannelInfo.Name);
                bool? result = _windowGovernor.ShowDialog(_findDelayViewModel);
                if (result.HasValue && result.Value && _findDelayViewModel.IsInsertDelay)
                {
                    MeasurementDelay = _findDelayViewModel.MeasuredDelay;
                }
            }
        }
        #endregion Public Members



        #region interface wire ups
        /// <summary>
        /// message​ ​received from​ ​backend​ settings​ ​and​ ​measurement​ ​channels
        /// </summary>
        /// <param name="message"></param>
        public void Handle(MsrmtRunningStatusChangedEvent message)
        {
            // Only messages for this channel are applied. The backing field is set directly,
            // bypassing the IsPlayChannel setter, so no start or stop command is sent and
            // IsHideGraph is left unchanged.
            if (message != null && !string.IsNullOrWhiteSpace(message.ChannelName) && message.ChannelName.Equals(ChannelInfo.Name))
            {
                _isPlayChannel = message.IsPlaying;
                OnPropertyChanged("IsPlayChannel");
            }
        }

        public void OnMouseDoubleClick()
        {
            OpenInfoDialog();
        }

        public event PropertyChangedEventHandler PropertyChanged;

       
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Handle(StopMeasMsgReply message)
        {
            // Replies for other channels, or replies with no name, are ignored. A matching stop
            // reply clears the graph and then refreshes the group status from the backend.
            if (message == null || message.MeasName == null || !message.MeasName.Equals(ChannelInfo.Name))
            {
                return;
            }
            _events.Publish(new ClearMsrmtGraph { MeasName = ChannelInfo.Name, GroupType = _model.GroupType });

            _msrmtManager.RequestGroupStatus(_model.GroupType, _model.GroupName);
        }

        public void Handle(StartMeasMsgReply message)
        {
            if (message == null || message.MeasName == null || !message.MeasName.Equals(ChannelInfo.Name))
            {
                return;
            }

            _msrmtManager.RequestGroupStatus(_model.GroupType, _model.GroupName);
        }

        public void Handle(MeasurementSetDelayReply message)
        {
            if (message != null && message.ChannelName == ChannelInfo.Name)
            {
                // Both delay messages update the model and notify MeasurementDelay. This one is
                // the reply to a SetDelay request, and the next handler covers delays that arrive
                // from the network.
                _model.Delay = message.DelayOutput;
                OnPropertyChanged("MeasurementDelay");
            }
        }

        public void Handle(MsrmtSetDelayFromNetwork message)
        {
            if (message != null && message.ChannelName == ChannelInfo.Name)
            {
                _model.Delay = message.DelayOutput;
                OnPropertyChanged("MeasurementDelay");
            }
        }

        public void Handle(UpdateMsrmtDisplayGraph message)
        {
            // Unfiltered: a graph update message for any channel re-enables polling on every
            // channel instance.
            _canRequestMeasData = true;
        }

        public void Delay_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == null || e == null)
            {
                return;
            }
            // Marking the event handled stops the WPF routed mouse-down from travelling further
            // once the numeric spinner has taken it.
            if (sender is NumericSpinnerWithScreenPad)
            {
                e.Handled = true;
            }
        }

        #endregion


        public void RefreshProperties()
        {
            OnPropertyChanged("MeasurementDelay");
            OnPropertyChanged("IsFindDelayVisible");
        }

        #region Get Data Timer methods
        private void StartGetDataThread()
        {
            // Start is called only when the timer is not already running.
            if (!_sendDataRequestTimer.Enabled)
            {
                _sendDataRequestTimer.Start();
            }
        }

        private void CancelIfGetDataRunning()
        {
            _sendDataRequestTimer.Stop();
        }

        private void GetDataTimerTick(Object sender, ElapsedEventArgs e)
        {
            if (_stillWorking)
            {
                // ignore timer tick if measurement data request still in process
                return;
            }

            try
            {
                _stillWorking = true;
                // when channel not selected don't request measurement data
                // when measurement is paused/stopped don't request measurement data
                // when channel selected and measurement is running - request for measurement data
                if (IsSelected && IsPlaying
                    && _canRequestMeasData && !_msrmtManager.IsLiveMsrmtOff)
                {
                    SendRequest();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the request is logged as a warning so the timer keeps
                // running, and the finally block clears the busy flag either way.
                TeltaNexLog.Log(0, logType.Flow, logCategory.Warning, logPriority.High, DateTime.Now, "MeasurementGraphDataRequest", ex.ToString());
            }
            finally
            {
                _stillWorking = false;
            }
        }

        private void SendRequest(bool isForced = false)
        {
            IMeasurementGroup group;
            // When the group is not found by name, no request is sent, because the smoothing
            // values come from the group.
            if (!_msrmtManager.FindGroupByName(_model.GroupName, out group))
            {
                return;
            }

            SAPICmdMeasGetData request = new SAPICmdMeasGetData();
            request.GroupTypeInput = _model.GroupType;
            request.MeasNameInput = ChannelInfo.Name;
            request.DataTypeInput = _msrmtManager.TransferDataInput;
            request.MagSmoothInput = group.SelectedMagSmooth;
            request.PhaseSmoothInput = group.SelectedPhaseSmooth;
            request.SpecBandInput = _msrmtManager.SpecBand;

            // isForced is passed straight through as the third argument: true for the immediate
            // request on selection, false for timer ticks.
            _commManager.SendSmaartRequest(request.CommandID, request, isForced);
        }
        #endregion
    }

}
