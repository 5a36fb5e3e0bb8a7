/*
 * Runs startup and mode handling for the venue surface. After the view loads, a one-shot
 * two-second timer starts networking, first opening the options dialog on a client with no usable
 * adapter setting, and then loads the startup venue file if none is loaded yet. Mode-entering,
 * mode-entered and mode-changed messages from the state machine switch related sub-modes and pick
 * the circuit indication to display, with each pass ending in a ribbon and go-online refresh. The
 * rest are selection helpers for bandpasses and containers, used to decide what the current
 * selection allows.
 */
namespace Venue.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Enumerations;
    using Foundation.Events;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using TELTANEX.VALRIBEX.Storage.Interfaces;
    using PMComponents;
    using PMComponents.Interfaces;
    using Utilities;
    using Utilities.ViewModels;
    using EventLog;

    public partial class PMVenueViewModel : Surface<IVenueObject>,
        IPMVenueViewModel,
        IHandle<ISessionChangedMessage>,
        IHandle<ExplorerItemIsMatchChangedMessage>,
        IHandle<PMAmplifyEvent>,
        IHandle<FileNewEvent>,
        IHandle<CustomCircuitChangedEvent>
    {
        #region APPLICATION PERFORMANCE

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Besides marking kiosk mode active, this hooks the element-moved and match-changed
            // events on every load, before the networking timer is created.
            _isKioskModeActive = true;

            _ncmEvents.ElementMoved += ElementMoved;
            _ncmEvents.IsMatchedChanged += _ncmEvents_IsMatchedChanged;
            // The null check only prevents a second timer while one is still pending; the tick
            // clears the field, so a later load would start a new timer and a new networking pass.
            if (this._startNetworking == null)
            {
                this._startNetworking = new DispatcherTimer();
                this._startNetworking.Interval = TimeSpan.FromSeconds(2);
                this._startNetworking.Tick += StartNetworking_Tick;
                this._startNetworking.Start();
            }

            TryDisplayMeasurementMode();
        }

        private void CheckAndLoadVenueFile()
        {
            // Loading happens only while _isVenueFileLoaded is false; if it is already true, the
            // startup file is not read again.
            if (this._isVenueFileLoaded)
            {
                return;
            }
            this.LoadStartupFile();
        }

        private void StartNetworking_Tick(object sender, EventArgs e)
        {
            // The timer is stopped, unhooked and cleared before any other work, so this handler
            // runs a single time per timer even if later steps throw or take long.
            this._startNetworking.Stop();
            this._startNetworking.Tick -= StartNetworking_Tick;
            this._startNetworking = null;

            // Only a client checks the adapter setting: when no adapter is listed, or the first
            // entry names all adapters, the application options dialog is opened before
            // StartNetworking runs.
            if (!ApplicationState.IsServer)
            {
                if (IsNICListEmpty() || IsAllAdaptersSpecified())
                {
                    var model = _applicationOptionsDlgFactory.CreateViewModel<IPMApplicationMenuViewModel>();
                    model.Options();
                }
            }

            // Networking is attempted before the venue file loads, and StartNetworking swallows
            // its own exceptions, so the file still loads when the network fails to start.
            this.StartNetworking();

            CheckAndLoadVenueFile();
        }

        private bool IsAllAdaptersSpecified()
        {
            // Only the first entry is checked, with a case-sensitive substring match: ["All
            // Adapters (auto)"] gives true, ["Eth0", "All Adapters"] gives false, and an empty
            // list gives false because of the Count guard.
            return this._prefContainer.Prefs.EthernetInfo.Count > 0 && this._prefContainer.Prefs.EthernetInfo[0].Contains("All Adapters");
        }

        private bool IsNICListEmpty()
        {
            // True when no Ethernet adapter entry is stored in the preferences.
            return this._prefContainer.Prefs.EthernetInfo.Count == 0;
        }

        /// <summary>
        /// Starts the network.
        /// </summary>
        private void StartNetworking()
        {
            try
            {
                // A failure here is reported to ExceptionTracker and logged as a high-priority
                // network error, then not rethrown, so the caller carries on.
                this._netInitializer.StartNetwork();
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TeltaNexLog.Log(0, logType.Error, logCategory.Network, logPriority.High, DateTime.Now, "StartNetwork", ex.ToString());
            }
        }
        public void SubscribeForMatchedCount(IReceiveDeviceCountUpdates receiver)
        {
            // Subscribers are held by WeakReference so this list does not keep them alive; the
            // Equals check on Target keeps one entry per receiver, and references whose targets
            // were collected are not removed here.
            if (!_matchedDeviceCountSubscribers.Any(x => Equals(x.Target, receiver)))
            {
                _matchedDeviceCountSubscribers.Add(new WeakReference(receiver));
            }
        }
        private bool CanRemoveDevice(IVenueDevice venueDevice)
        {
            // Returns false for a null device, a device without ProductInfo, or a rack-category
            // device; every other device can be removed.
            if (venueDevice != null && venueDevice.ProductInfo != null && venueDevice.ProductInfo.Category !=
                DeviceCategory.Rack)
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Handles the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Handle(IModeEnteredMessage message)
        {
            // On return to Idle, the auto-match flag is cleared, the Select function restored, all
            // bandpasses unselected (which notifies the mute mediator by default) and node
            // online-status tracking switched off.
            if (message.CallingMode.Equals(PMPreShowWorkflow.Idle))
            {
                IsAutoMatchPressed = false;
                this._stateMachine.ChangeMode(PMModeFunctions.Select);
                this.UnselectAllBandpasses();
                this.SubscribeToNodeOnlineStatusChanged(false);
            }
            else if (message.CallingMode.Equals(PMPreShowWorkflow.AutoMatch))
            {
                // Entering AutoMatch turns node online-status tracking back on before selecting,
                // which is the reverse of the Idle branch above.
                this.SubscribeToNodeOnlineStatusChanged(true);
                this._stateMachine.ChangeMode(PMModeFunctions.Select);
            }
            else if (message.CallingMode.Equals(PMOnlineControl.ChannelPlay) || message.CallingMode.Equals(PMOnlineControl.BpControl))
            {
                // ChannelPlay and BpControl only restore the Select function and leave the
                // bandpass selection and subscriptions as they are.
                this._stateMachine.ChangeMode(PMModeFunctions.Select);
            }
        }

        public void Handle(IModeEnteringMessage message)
        {
            // onlineModeExited means the mode being entered is BpControl or ChannelPlay;
            // pmeasurementModeExited means one of those two is among the modes being left.
            var onlineModeExited = message.CallingMode.Equals(PMOnlineControl.BpControl) || message.CallingMode.Equals(PMOnlineControl.ChannelPlay);
            var pmeasurementModeExited = message.ModesLeaving.Contains(PMOnlineControl.BpControl) || message.ModesLeaving.Contains(PMOnlineControl.ChannelPlay);

            // The bandpass device mode is recorded only when entering one of the two online modes
            // without leaving the other, so moving between ChannelPlay and BpControl keeps the
            // value first recorded.
            if (onlineModeExited && !pmeasurementModeExited)
            {
                this._previouslyInBandpassMode = this._stateMachine.IsInMode(PMDeviceMode.Bandpass);
            }

            // When leaving one of those modes for something else, the device mode is reset to
            // DesignRoot unless bandpass mode was recorded as active on entry.
            if (!this._previouslyInBandpassMode)
            {
                if (pmeasurementModeExited && !onlineModeExited)
                {
                    this._stateMachine.ChangeMode(PMDeviceMode.DesignRoot);
                }
            }

            // Entering Show switches to show solo; leaving Show goes to read-only solo first and
            // then clears show solo to Idle, in that order.
            if (message.CallingMode.Equals(PMOnlineControl.Show))
            {
                this._stateMachine.ChangeMode(PMShowSoloMode.PMShowSolo);
            }
            else if (message.ModesLeaving.Contains(PMOnlineControl.Show))
            {
                this._stateMachine.ChangeMode(PMSoloMode.ReadOnly);
                this._stateMachine.ChangeMode(PMShowSoloMode.Idle);
            }

            // Measurement tab visibility follows the preference on every mode-entering message; if
            // the preferences are not IPMPreferences, visibility is left unchanged.
            var allowsMeasurements = this._prefContainer.Prefs as IPMPreferences;
            if (allowsMeasurements != null && allowsMeasurements.IsMeasurementTabEnabled)
            {
                this._stateMachine.ChangeMode(PMPrefMsrmt.Visible);
            }
            else if (allowsMeasurements != null && !allowsMeasurements.IsMeasurementTabEnabled)
            {
                this._stateMachine.ChangeMode(PMPrefMsrmt.NotVisible);
            }
        }

        #region MODE MANAGEMENT

        /// <summary>
        /// Handles the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void Handle(IModeChangedMessage message)
        {
            // The base handler runs first; then this surface is shown and the tapering and EQ
            // panels are hidden, so only the EQ and GAT branches below bring a panel back.
            base.Handle(message);

            this._windowGovernor.Show(this, null, null);
            this._windowGovernor.Hide(Utilities.ServiceLocator.Instance.GetService<IGroupArrayTaperingViewModel>(), null);
            this._windowGovernor.Hide(Utilities.ServiceLocator.Instance.GetService<IEQTuningPanelViewModel>(), null);

            // The checks run in a fixed order and the first match wins, so a mode tested earlier
            // in this chain takes precedence over any later one that is also active.
            if (IsDelayModeChange())
            {
                HandleDelayModeChange();
            }
            else if (this._stateMachine.IsInMode(PMOnlineControl.ChannelPlay))
            {
                this.SetCircuitIndication(CircuitIndications.Relative, CircuitIndications.None, true);
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.Mute))
            {
                this.SetCircuitIndication(CircuitIndications.MultiMute, CircuitIndications.None);

            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.Gain))
            {
                this.SetCircuitIndication(CircuitIndications.MultiGain, CircuitIndications.None);
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.Polarity))
            {
                this.SetCircuitIndication(CircuitIndications.MultiPolarity, CircuitIndications.None);
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.EQ))
            {
                // EQ and GAT modes show their panel instead of changing the circuit indication.
                ShowEQPanel();
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.GATTool))
            {
                ShowGroupArrayTaperingPanel();
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.Level))
            {
                this.SetCircuitIndication(CircuitIndications.Level, CircuitIndications.Select);
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.ArrayVolume))
            {
                this.SetCircuitIndication(CircuitIndications.ArrayVolume, CircuitIndications.LinkShow, true);
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.ArrayLevelAndShading))
            {
                this.SetCircuitIndication(CircuitIndications.ArrayLevelAndShading, CircuitIndications.LinkShow, true);
            }
            else if (this._stateMachine.IsInMode(PMMainWorkflow.RunShow))
            {
                // The run show views show the circuit displays of the same name.
                if (this._stateMachine.IsInMode(PMRunShow.ShowMeters) || this._stateMachine.IsInMode(PMRunShow.CircuitMeters))
                {
                    this.SetCircuitIndication(CircuitIndications.MeterOverlay, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.LoadMode))
                {
                    this.SetCircuitIndication(CircuitIndications.LoadStatus, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.CircuitThermalMode))
                {
                    this.SetCircuitIndication(CircuitIndications.HFHeadroom, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.CircuitACMode))
                {
                    this.SetCircuitIndication(CircuitIndications.AmpTemp1, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.SystemHealthMode))
                {
                    this.SetCircuitIndication(CircuitIndications.SystemHealth, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.PriorityInputMode))
                {
                    this.SetCircuitIndication(CircuitIndications.InputPriority, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.AESMode))
                {
                    this.SetCircuitIndication(CircuitIndications.AesStatus, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Frequency))
                {
                    this.SetCircuitIndication(CircuitIndications.Frequency, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Level))
                {
                    this.SetCircuitIndication(CircuitIndications.Level, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Limit))
                {
                    this.SetCircuitIndication(CircuitIndications.Limit, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Mute))
                {
                    this.SetCircuitIndication(CircuitIndications.Mute, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Delay))
                {
                    this.SetCircuitIndication(CircuitIndications.Delay, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.TimeDelay))
                {
                    this.SetCircuitIndication(CircuitIndications.TimeDelay, CircuitIndications.LinkShow, true);
                    // TimeDelay and Stack also switch the AC display after setting the indication.
                    SwitchACDisplay();
                }
                else if (this._stateMachine.IsInMode(PMRunShow.Stack))
                {
                    this.SetCircuitIndication(CircuitIndications.Stack, CircuitIndications.LinkShow, true);
                    SwitchACDisplay();
                }
                else if (this._stateMachine.IsInMode(PMRunShow.AdjustLimits))
                {
                    this.SetCircuitIndication(CircuitIndications.SpeakerSafety, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.AdjustDelayEco))
                {
                    this.SetCircuitIndication(CircuitIndications.AdjustDelayEco, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMRunShow.AdjustDelayUi))
                {
                    this.SetCircuitIndication(CircuitIndications.AdjustDelayUi, CircuitIndications.LinkShow, true);
                }
                else if (this._stateMachine.IsInMode(PMModeFunctions.Delay))
                {
                    // This Delay branch is reached only when RunShow is active and no run-show
                    // sub-mode matched.
                    this.SetCircuitIndication(CircuitIndications.Select, CircuitIndications.Select);
                }
            }
            else if (this._stateMachine.IsInMode(PMOfflineDesign.None) || this._stateMachine.IsInMode(PMOfflineDesign.LineArray) || this._stateMachine.IsInMode(PMOfflineDesign.Panning))
            {
                // Offline design modes other than AudioMatrix use the default circuit selection
                // display for both indications.
                this.SetCircuitIndication(CircuitIndications.SelectCircuitsDefault, CircuitIndications.SelectCircuitsDefault);
            }
            else if (this._stateMachine.IsInMode(PMOfflineDesign.AudioMatrix))
            {
                this.SetCircuitIndication(CircuitIndications.AudioMatrix, CircuitIndications.None, true);
            }
            else if (this._stateMachine.IsInMode(PMPreShowWorkflow.AutoMatch) || this._stateMachine.IsInMode(PMOnlineControl.Measuring))
            {
                // During auto-match and measuring, both indications are switched off.
                this.SetCircuitIndication(CircuitIndications.None, CircuitIndications.None);
            }
            else if (this._stateMachine.IsInMode(PMOnlineControl.BpControl))
            {
                this.SetCircuitIndication(CircuitIndications.SelectCircuitsDefault, CircuitIndications.None);
            }
            else if (this._stateMachine.IsInMode(PMOnlineControl.Show) || this._stateMachine.IsInMode(PMOnlineControl.Test) || this._stateMachine.IsInMode(PMOnlineControl.Preview))
            {
                // Show, Test and Preview share the test-mode indication.
                SetCircuitIndicationToTestMode();
            }
            else if (this._stateMachine.IsInMode(PMModeFunctions.Delay))
            {
                // Outside RunShow the Delay function gives the same result as the final else.
                this.SetCircuitIndication(CircuitIndications.SelectCircuitsDefault, CircuitIndications.SelectCircuitsDefault);
            }
            else
            {

                this.SetCircuitIndication(CircuitIndications.SelectCircuitsDefault, CircuitIndications.SelectCircuitsDefault);
            }

            // These two refreshes run after every branch, including the delay-mode handling.
            this.NotifyRibbonButtons();
            this.SetGoOnlineBackGround();
        }

        #endregion MODE MANAGEMENT
        public void AutoZoomToFit()
        {
            // Zooming to fit happens only when the AutomaticZoomFitEnabled preference is set, so
            // callers can invoke this unconditionally.
            if (TeltaNexApplication.PMPreferences.AutomaticZoomFitEnabled)
            {
                this.ZoomToFit();
            }
        }

        private bool IsAnyRackSelectedOnVenue
        {
            get
            {
                // True when at least one selected item has a Rack or MediaRack container type.
                return _selectedItems.Any(d => d.ContainerType == DeviceContainerType.Rack || d.ContainerType == DeviceContainerType.MediaRack);
            }
        }

        IEnumerable<IBandpass> GetAllRackBandpass()
        {
            // Collects the bandpasses of every circuit for each item that is a rack-or-speaker
            // collection with a circuit model and a Rack or MediaRack container type; other items
            // are skipped, and the result is empty when none qualify.
            List<IBandpass> bandpasses = new List<IBandpass>();

            foreach (var viewModel in _items)
            {
                var circuitableContainerViewModel = viewModel as IRackOrSpeakerCollectionViewModel;

                if (circuitableContainerViewModel != null)
                {
                    if (circuitableContainerViewModel.CircuitModel != null)
                    {
                        var devicemodel = circuitableContainerViewModel as IHaveContainerType;

                        if (devicemodel != null)
                        {
                            if (devicemodel.ContainerType == DeviceContainerType.MediaRack ||
                                    devicemodel.ContainerType == DeviceContainerType.Rack)
                            {
                                bandpasses.AddRange(circuitableContainerViewModel.CircuitModel.GetCircuits().SelectMany(circuit => circuit.Bandpasses).ToList());
                            }
                        }
                    }
                }
            }
            return bandpasses;
        }


        private IEnumerable<IAmplifiableVenueItemContainer> SelectedCircuitableContainersModels
        {
            get
            {
                var circuitableContainers = new List<IAmplifiableVenueItemContainer>();
                // A null selection yields an empty list rather than null.
                if (_selectedItems == null)
                {
                    return circuitableContainers;
                }

                // Keeps only selected container view models whose Model is an amplifiable
                // container, in selection order; others are silently dropped.
                var circuitableContainerVMSList = _selectedItems.OfType<ICircuitableContainerViewModel>().ToList();

                foreach (var circuitableContainerVM in circuitableContainerVMSList)
                {
                   var containerModel = circuitableContainerVM.Model as IAmplifiableVenueItemContainer;
                   if (containerModel != null)
                    {
                        circuitableContainers.Add(containerModel);
                    }
                }

                return circuitableContainers;
            }
        }

        private bool HasOnlyContainersSelected(List<ICircuitableContainerViewModel> viewModels)
        {

            // Compares counts only: when the list was filtered from the selection, equal counts
            // mean no non-container item is selected.
            return _selectedItems.Count() == viewModels.Count;

        }

      private  bool IsWholeContainerSelected(List<ICircuitableContainerViewModel> viewModels)
        {
            // Returns false unless only containers are selected and every one holds passive
            // devices.
            if (HasOnlyContainersSelected(viewModels))
            {
                if (viewModels.Any(c => !c.ContainsPassiveDevices))
                {
                    return false;
                }
                // Stops with false at the first empty container, and with true at the first
                // container that has an associated bandpass while none of its bandpasses is
                // selected. For example, bandpasses A (associated, unselected) and B
                // (unassociated, unselected) give true, but selecting B makes that container not
                // count and the loop moves on.
                foreach (var viewmodel in viewModels)
                {
                    if (viewmodel.IsEmpty)
                    {
                        return false;
                    }

                    var containerModel = viewmodel.Model as IAmplifiableVenueItemContainer;
                    if (containerModel != null)
                    {
                        if (containerModel.GetCircuits().SelectMany(circuit => circuit.Bandpasses).Any(bandpass => containerModel.GetCircuits().All(c => c.Bandpasses.All(b => !b.IsSelected)) && bandpass.IsAssociated))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool HasAssociationAndSelected(List<ICircuitableContainerViewModel> viewModels)
        {
            // With containers given, a selected associated bandpass inside them gives false if any
            // of those containers lacks passive devices; otherwise such a bandpass whose
            // association is not a powered-speaker bandpass gives true.
            if (viewModels.Any())
            {
                List<IAmplifiableVenueItemContainer> containerModels = new List<IAmplifiableVenueItemContainer>();
                foreach (var containerViewModel in viewModels)
                {
                    var containerModel = containerViewModel.Model as IAmplifiableVenueItemContainer;
                    if (containerModel != null)
                    {
                        containerModels.Add(containerModel);
                    }
                }
                if (viewModels.Any(v => !v.ContainsPassiveDevices))
                {
                    if (containerModels.Any(d => d.GetCircuits().Any(c => c.Bandpasses.Any(b => b.IsAssociated && b.IsSelected))))
                    {
                        return false;
                    }
                }
                if (containerModels.Any(v => v.GetCircuits().Any(c => c.Bandpasses.Any(b => b.IsAssociated && b.IsSelected && !(b.AssociatedBandpass is PoweredSpeakerBandpass)))))
                {
                    return true;
                }
            }

            // With no container answer, the venue-wide check runs: with a rack selected, any
            // selected associated rack bandpass gives true; otherwise, all venue bandpasses give
            // true only if one is selected and associated and no selected bandpass is associated
            // with a powered speaker.
            if (IsAnyRackSelectedOnVenue)
            {
                if (GetAllRackBandpass().Any(d => d.IsSelected && d.IsAssociated))
                {
                    return true;
                }
            }
            else
            {
                var bandpasses = _pmVenueMed.GetAllBandpasses();
                if (bandpasses.Any(b => b.IsAssociated && b.IsSelected))
                {
                    if (!bandpasses.Any(b => b.AssociatedBandpass is PoweredSpeakerBandpass && b.IsSelected))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public override void FileLoaded()
        {
            // After the base load handling, ribbon buttons are refreshed so their enabled state
            // reflects the newly loaded venue.
            base.FileLoaded();
            NotifyRibbonButtons();
        }

        public int SelectAllBandpasses()
        {
            var bandpasses = GetAllBandpasses().Where(bp => !bp.IsSelected);
            // The filtered query is materialized before selecting, because the lazy Where would be
            // re-run by Count and exclude the bandpasses just selected, making the return value
            // zero.
            var bandpassesToSelect = bandpasses as IList<IBandpass> ?? bandpasses.ToList();
            foreach (var bandpass in bandpassesToSelect)
            {
                bandpass.Select();
            }

            // Returns only the number newly selected; bandpasses already selected are not counted,
            // so a fully selected venue returns 0.
            return bandpassesToSelect.Count();
        }

        public int UnselectAllBandpasses(bool notifyMediator = true)
        {
            var bandpasses = GetAllBandpasses().Where(bp => bp.IsSelected);
            // Materialized for the same reason as in SelectAllBandpasses, so the count reflects
            // the bandpasses that were unselected.
            var bandpassesToUnselect = bandpasses as IList<IBandpass> ?? bandpasses.ToList();
            if (!bandpassesToUnselect.Any())
            {
                // With nothing selected, this returns 0 without notifying the mute mediator.
                return 0;
            }

            foreach (var bp in bandpassesToUnselect)
            {
                bp.Unselect();
            }

            if (notifyMediator)
            {
                // The mediator is notified once after all unselects rather than once per bandpass,
                // and is skipped when notifyMediator is false.
                MuteMediator.Instance.BandpassSelectionChanged();
            }

            return bandpassesToUnselect.Count();
        }
    }
}
