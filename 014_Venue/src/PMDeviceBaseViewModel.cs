/*
 * Backs one placed loudspeaker or amplifier in the venue view and handles matching it to devices
 * found on the network. Drops of discovered devices are sorted by container position and paired in
 * order with the offline devices in the same array or rack. Each pair is then matched either by
 * keeping the venue address or by moving the venue node to the discovered address, and the device
 * data is sent straight away or once the match is confirmed. The class also keeps the rear-firing
 * state and image in step across mirrored and aliased containers. It refreshes its mode-dependent
 * properties whenever the state machine reports a mode change.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Attributes;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.PMComponents;
using TELTANEX.VALRIBEX.Storage;
using NetworkSynchronization;
using PMAccessControl;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Utilities;
using Venue.ViewModels;

namespace Venue
{
    public class PMDeviceBaseViewModel : DeviceViewModel, IPMDeviceBaseViewModel
    {
        #region Data members
        /// <summary>
        /// Fewer matchables than this in a dropped VRack means the rack was only partly discovered,
        /// and BlockDropForDraggedVRack then asks the user before blocking the drop.
        /// </summary>
        private const int MaxDeviceCountInVrack = 3;
        private bool _cantReverseDevice;

        /// <summary>
        /// Backing field for IsRearFiring. UpdateCardiodSettings reads this field directly, so it
        /// must be assigned before that method runs.
        /// </summary>
        private bool _isRearFiring;

        /// <summary>
        /// Caches front and rear facing device images
        /// </summary>
        private static readonly Dictionary<string, ImageSource> FrontrearImageBrushes =
            new Dictionary<string, ImageSource>();

        /// <summary>
        /// Source of the preferences that decide whether matching keeps the venue node addresses or
        /// takes the discovered ones.
        /// </summary>
        private readonly IPMSupportOptions _prefsContainer;
        /// <summary>
        /// Finds the view model of another venue device, so a group match can set or send sync data
        /// on each matched device rather than only on this one.
        /// </summary>
        private readonly IDeviceWindowHelper _deviceWindowHelper;
        private readonly IPMGoOnlineVerification _pmGoOnlineVerification;
        private readonly IEQTuningPanelViewModel _eqTuningPanelViewModel;

        /// <summary>
        /// HiQnet address of a device whose data send is deferred until it reports itself matched.
        /// TrySendData compares against it and resets it to 0 after sending.
        /// </summary>
        private int _needSyncForDevice = 0;
        #endregion private data members

        #region Object model
        /// <summary> View model representing the root of the venue </summary>
        protected readonly IPMVenueViewModel _pmVenueVM;
        /// <summary>
        /// Static, so the guard is shared by every instance. It is set while
        /// UpdateCardoidForAliases pushes rear firing to aliased devices, and it stops their
        /// setters from starting another alias pass.
        /// </summary>
        private static bool _updatingAliases;
        #endregion  Object model

        #region Properties

        /// <summary>
        /// Exposes the base image size so the view can size the device picture.
        /// </summary>
        public int Height
        {
            get { return ImageHeight; }
        }

        public int Width
        {
            get { return ImageWidth; }
        }

        public bool IsPassive { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor runs first, so _stateMachine and _parent are already set when the
        /// subscriptions and casts below use them.
        /// </summary>
        public PMDeviceBaseViewModel(
            IVenueDevice model,
            ISurface parent,
            IVenueViewModelFactory viewModelFactory,
            ISurfaceFactory surfaceFactory,
            IEventAggregator events,
            IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper,
            ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator,
            IFormFactory formFactory,
            IStateMachine stateMachine,
            INodeEvents ncmEvents,
            IFTPClientFactory ftpClientFactory,
            INetworkSynchronizationVmFactory synchronizationVmFactory,
            IDeviceStateMediator deviceStateMediator,
            IPMSupportOptions prefsContainer,
            IDeviceWindowHelper deviceWindowHelper,
            IPMGoOnlineVerification pmGoOnlineVerification,
            IEQTuningPanelViewModel eqTuningPanelViewModel)
            : base(model,
                    parent,
                    viewModelFactory,
                    surfaceFactory,
                    events,
                    controlPanelFactory,
                    routeAudioDeviceHelper,
                    prodInfo,
                    nodeAggregator,
                    formFactory,
                    stateMachine,
                    ncmEvents,
                    ftpClientFactory,
                    synchronizationVmFactory,
                    deviceStateMediator)
        {
            GuardClause.Confirm("PM Device Base View model c'tor", prefsContainer, deviceWindowHelper);
            // Each subscription makes the state machine call Handle(IModeChangedMessage) for that
            // mode, and the handler re-evaluates ShowBandpasses, ShowOrientation and
            // CantReverseDevice.
            _stateMachine.Subscribe(this, PMDeviceMode.Matching);
            _stateMachine.Subscribe(this, PMDeviceMode.LowFrequencyMapping);
            _stateMachine.Subscribe(this, PMDeviceMode.Orientation);
            _stateMachine.Subscribe(this, PMOfflineDesign.ResetArea);
            _stateMachine.Subscribe(this, PMOfflineDesign.ResetTopology);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Matching);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.DesignDownload);
            _stateMachine.Subscribe(this, PMMainWorkflow.Tuning);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Idle);
            NotifyOfPropertyChange(() => ShowBandpasses);
            NotifyOfPropertyChange(() => ShowOrientation);
            // Stays null when the parent is not a PM venue view model. Every lookup of the parent
            // container then yields nothing: container lookups are skipped, CantReverseDevice
            // falls back to its stored flag and rear-firing changes do not reach the grid.
            _pmVenueVM = _parent as IPMVenueViewModel;
            _prefsContainer = prefsContainer;
            _deviceWindowHelper = deviceWindowHelper;
            _pmGoOnlineVerification = pmGoOnlineVerification;
            _eqTuningPanelViewModel = eqTuningPanelViewModel;
        }

        #endregion Constructor

        #region Properties

        public IStateMachine StateMachine
        {
            get { return _stateMachine; }
        }

        /// <summary>Gets whether the view should be showing LF bandpass separation controls</summary>
        public bool ShowBandpasses
        {
            get { return _stateMachine.IsInMode(PMDeviceMode.LowFrequencyMapping); }
        }

        /// <summary>
        /// When the device sits in a speaker collection, this returns the inverse of that
        /// collection's stacked-on-end transform. Otherwise it returns the identity transform.
        /// </summary>
        public Transform InverseTransform
        {
            get
            {
                if (Model.Parent != null && _pmVenueVM != null)
                {
                    SpeakerCollectionBaseViewModel speakerCollection = _pmVenueVM.Find(Model.Parent.Key) as SpeakerCollectionBaseViewModel;
                    if (speakerCollection != null)
                    {
                        return speakerCollection.StackedOnEndTransform.Inverse as MatrixTransform;
                    }
                }
                return Transform.Identity;
            }
        }

        /// <summary>Gets whether the view should be showing device orientation controls</summary>
        public bool ShowOrientation
        {
            get { return _stateMachine.IsInMode(PMDeviceMode.Orientation); }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return Model.ProductInfo.DeviceInfo; }
        }

        /// <summary>Gets or sets a value indicating whether the speaker should be facing towards front or rear</summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsRearFiring
        {
            get { return _isRearFiring; }

            set
            {
                if (_isRearFiring != value)
                {
                    _isRearFiring = value;
                    UpdateCardiodSettings();
                    NotifyOfPropertyChange(() => IsRearFiring);
                    _events.Publish(new PMRearFiringChangedEvent(), null);
                }
            }
        }



        /// <summary>
        /// Devices in this view cannot be dragged to a new place.
        /// </summary>
        public override bool CanMove => false;

        [Browsable(false)]
        public override bool IsDeviceAccessEnabled
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MappingTuning) && base.IsDeviceAccessEnabled; }
        }

        [Browsable(false)]
        public override bool DeviceIsLocating
        {
            get
            {
                if (_model is INodeOperations)
                {
                    return !(_stateMachine.IsInMode(PMPreShowWorkflow.Idle)) &&
                           Node.Online &&
                           Node.IsLocateOn;
                }
                return false;
            }
        }

        #endregion Properties

        #region Message handlers

        /// <summary>
        /// Calls the base handler first, then raises change notices for the properties that depend
        /// on the current mode.
        /// </summary>
        public override void Handle(IModeChangedMessage message)
        {
            base.Handle(message);
            NotifyOfPropertyChange(() => ShowBandpasses);
            NotifyOfPropertyChange(() => ShowOrientation);
            NotifyOfPropertyChange(() => CantReverseDevice);
            // Only a mode-entered message can show that the online modes were left. Entering Idle
            // from DesignDownload or Matching clears the node's matched flag.
            IModeEnteredMessage enteredMessage = message as IModeEnteredMessage;
            Node node = _model as Node;
            if (node != null && IsLeavingOnlineMode(enteredMessage))
            {
                node.WasMatched = false;
            }
        }
        #endregion Message handlers

        /// <summary>
        /// Handles the cardioid toggle. Side-by-side containers cannot fire rearward, so their
        /// click only re-raises IsRearFiring, which makes the view show the unchanged value again.
        /// </summary>
        public void HandleCardioidClick(object sender, RoutedEventArgs e)
        {
            ISpeakerCollectionBaseViewModel speakerContainer = null;
            if (Model == null)
            {
                return;
            }

            if (Model.Parent != null && _pmVenueVM != null)
            {
                speakerContainer =
                    _pmVenueVM.Find(Model.Parent.Key) as ISpeakerCollectionBaseViewModel;
            }

            if (speakerContainer != null && speakerContainer.CircuitGridModel.IsSideBySide)
            {
                UpdateRearFiringProperty();
                return;
            }

            CircuitableGriddedNodeCollection container = null;
            if (speakerContainer != null)
            {
                container = speakerContainer.CircuitGridModel;
                // Fills the grid's LAC data before the deletion check, which is given this
                // container.
                container.PopulateLacData();
            }
            IGroupingToolboxViewModel groupingToolboxView = ServiceLocator.Instance.GetService<IGroupingToolboxViewModel>();
            // The user may decline the loss of data the change would cause. In that case
            // IsRearFiring is re-notified so the toggle returns to the stored value.
            bool proceed = groupingToolboxView.VerifyDataDeletion(container, true, false, false);

            if (!proceed)
            {
                UpdateRearFiringProperty();
                return;
            }

            // Flipping the property runs the whole setter chain: grid, image, mirrored and aliased
            // devices, and the published event. The EQ tuning data of the container is then
            // cleared.
            IsRearFiring = !IsRearFiring;

            _eqTuningPanelViewModel.ClearData(speakerContainer);
        }

        /// <summary>
        /// Sets the Image property based on whether it's a front or rear facing speaker.
        /// Uses the Model name for the ClassName until meta (VenueDevice) info is available.
        /// </summary>
        /// <param name="useRearImage">whether to use rear facing image</param>
        public void SetFrontRearDeviceImage(bool useRearImage)
        {
            try
            {

                // A Node supplies its own model name. Other models fall back to ClassName, and
                // this name keys the shared image cache.
                string modelName = Model is Node ? (Model as Node).Model : ClassName;
                ImageSource imageSource;
                string fTIFullPath = modelName;

                if (useRearImage)
                {
                    // The suffix keeps the rear image apart from the front image of the same model
                    // in the cache. The front entry uses the bare model name.
                    fTIFullPath += "Rear{}][";
                    if (!FrontrearImageBrushes.ContainsKey(fTIFullPath))
                    {
                        // WPF pack URI to a PNG named after the model under the application's
                        // rear-firing resources.
                        string uriString = string.Format(
                                        "{0}/{1}.png",
                                        "pack://application:,,,/PMShell;component/Resources/Venue/Rear-Firing Speakers",
                                        modelName);
                        imageSource = new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
                        // A frozen image is read-only and can be shared across threads, so one
                        // cached instance can serve every device of that model.
                        imageSource.Freeze();
                        FrontrearImageBrushes.Add(fTIFullPath, imageSource);
                    }
                }
                else if (!FrontrearImageBrushes.ContainsKey(fTIFullPath))
                {
                    // The front image comes from the model's GDI item image, converted to a WPF
                    // bitmap.
                    imageSource = Model.ItemImage.ImageSourceFromGdiImage() as BitmapSource;
                    FrontrearImageBrushes.Add(fTIFullPath, imageSource);
                }
                // The image is assigned to the backing field and Image is then notified, so the
                // property setter is bypassed.
                _image = FrontrearImageBrushes[fTIFullPath];
                NotifyOfPropertyChange(() => Image);
            }
            catch (Exception e)
            {
                EventLog.TeltaNexLog.Log(e);
            }
        }

        /// <summary>
        /// Re-raises the change notice without changing the value, so a toggle bound to
        /// IsRearFiring shows the stored state again.
        /// </summary>
        public void UpdateRearFiringProperty()
        {
            NotifyOfPropertyChange(() => IsRearFiring);
        }

        public bool CantReverseDevice
        {
            // Computed conditions take priority over the stored flag. The flag is returned only
            // when none of them applies, or when the model, its parent or the venue view model is
            // missing.
            get
            {

                //can't show rear facing in grid view
                if (_stateMachine.IsInMode(PMPreShowWorkflow.Matching) || _stateMachine.IsInMode(PMMainWorkflow.Tuning))
                {
                    return true;
                }

                if (_pmVenueVM != null && Model != null && Model.Parent != null && Model.Parent.Key != null)
                {
                    ICircuitableContainerViewModel containersVM =
                        _pmVenueVM.Find(Model.Parent.Key) as ICircuitableContainerViewModel;

                    // When the parent container cannot be found, the device is treated as not
                    // reversible.
                    if (containersVM == null)
                    {
                        return true;
                    }

                    // Side by Side Speakers don't have rear firing
                    if (containersVM.CircuitGridModel.IsSideBySide)
                    {
                        return true;
                    }

                    Node node = Model as Node;
                    string vmodelName = node != null ? node.Model : ClassName;

                    // some speaker sub models are not reversible.
                    if (!SpeakerModel.IsReversibleSubModel(vmodelName, containersVM.CircuitGridModel))
                    {
                        return true;
                    }
                }

                return _cantReverseDevice;
            }

            // Setting true also forces IsRearFiring off, except while a preset load is suspending
            // actions, so a loaded preset can keep its rear-firing state.
            set
            {
                _cantReverseDevice = value;
                if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.PresetLoad))
                {
                    if (value)
                    {
                        IsRearFiring = false;
                    }
                }
                NotifyOfPropertyChange(() => CantReverseDevice);
            }
        }

        /// <summary>
        /// Written by other device view models in MatchAndSyncDiscoveredWithOfflineDevices, so the
        /// deferred send happens on the matched device's own view model.
        /// </summary>
        public int NeedSyncForDevice
        {
            get
            {
                return _needSyncForDevice;
            }
            set
            {
                _needSyncForDevice = value;
            }
        }

        /// <summary>
        /// Sends data only if the discovered address already belongs to a matched node. The
        /// firmware online check runs either way.
        /// </summary>
        public void SendDataWithoutWait(IDiscoveredDeviceModel deviceModel)
        {
            INode match = _nodeAggregator.GetByHiQnetAddress(deviceModel.Address);
            if (match != null && match.IsMatched)
            {
                ISynchronizeDevices syncViewModel = _networkSynchronizationViewModel as ISynchronizeDevices;
                syncViewModel?.Send();
            }

            _pmGoOnlineVerification.CheckIfFirmwareAllowsUsOnline();
        }

        #region Device Name/Address 
        /// <summary>
        /// Setting the address does not store it directly. It goes through the base readdressing
        /// routine.
        /// </summary>
        public override string HiQNetAddress
        {
            get { return base.HiQNetAddress; }

            set
            {
                TryReaddressDeviceAddress(value);
            }
        }

        /// <summary>
        /// The attribute ties the editor's read-only state to IsNameEditable. Setting the name goes
        /// through the base update routine.
        /// </summary>
        [SituationalReadonlyAttribute("IsNameEditable")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                TryUpdateName(value);
            }
        }

        [Browsable(false)]
        public override bool IsDeviceAddressEditable
        {
            get { return _stateMachine.IsInMode(PMPreShowWorkflow.Idle) || _stateMachine.IsInMode(PMOnlineControl.EditNameAndAddress); }
        }

        [Browsable(false)]
        public override bool IsNameEditable
        {
            get { return _stateMachine.IsInMode(PMPreShowWorkflow.Idle) || _stateMachine.IsInMode(PMOnlineControl.EditNameAndAddress); }
        }
        #endregion Device Name/Address

        #region Device Grid Matching
        /// <summary>
        /// A read-only device swallows the drop. Otherwise an array group, a custom rack group or
        /// any other drop is queued on the dispatcher, so the match runs after this handler
        /// returns.
        /// </summary>
        public override void HandleDrop(DragEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Handled = true;
                return;
            }

            try
            {
                // The auto-compositing flag is set only for the span of this method and is cleared
                // in finally even when no dispatcher is found.
                Caretaker.Instance.IsAutoCompositing = true;
                Dispatcher myDispatcher = Application.Current.Dispatcher;
                if (myDispatcher == null)
                {
                    return;
                }
                List<IDiscoveredDeviceModel> discoveredDevices;
                // Array groups are tested before custom rack groups. Each test also needs this
                // device's own container type to fit, so at most one of them applies.
                if (GetDraggedArrayDevices(e.Data, out discoveredDevices))
                {
                    System.Action splac = () => MatchGroupOfSpeakers(e, discoveredDevices);
                    myDispatcher.BeginInvoke(splac);
                }
                else if (GetDraggedCustomRackGroup(e.Data, out discoveredDevices))
                {
                    System.Action splac = () => MatchGroupOfCustomRackAmplifiers(discoveredDevices);
                    myDispatcher.BeginInvoke(splac);
                }
                else
                {
                    System.Action splac = () => base.HandleDrop(e);
                    myDispatcher.BeginInvoke(splac);                   
                }
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// A VRack drop that is blocked stops here. Otherwise each discovered and offline pair from
        /// the base class is matched and synced.
        /// </summary>
        protected override void TryMatchDroppedContainer(IDiscoveredCollectionModel collectionModel, List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            if (BlockDropForDraggedVRack(collectionModel, matchables))
            {
                return;
            }

            MatchAndSyncDiscoveredWithOfflineDevices(matchables);
        }

        /// <summary>
        /// Outside match-devices mode the base rules apply. In that mode a handled result sets Move
        /// for an acceptable drop and None for one that is refused.
        /// </summary>
        protected override bool BlockConflictingDrag(DragEventArgs e)
        {
            if (!IsMatchDevicesMode)
            {
                return base.BlockConflictingDrag(e);
            }
            List<IDiscoveredDeviceModel> discoveredDevices;
            int childrenDeviceCount;
            IDiscoveredCollectionModel collectionModel;
            string productInfoString = string.Empty;

            DeviceContainerType deviceContainerType = DeviceContainerType.VRack;
            // A whole VRack of the same product may be dropped only onto a device whose parent is
            // also a VRack. Any other VRack drop is refused.
            if (CheckIfRackDraggedMatch(e.Data, out childrenDeviceCount, out collectionModel, out productInfoString, deviceContainerType))
            {
                // dropping a VRACK of the same type
                if (CheckContainerTypes(deviceContainerType, productInfoString))
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return true;
                }
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return true;
            }
            deviceContainerType = DeviceContainerType.Custom;
            if (CheckIfRackDraggedMatch(e.Data, out childrenDeviceCount, out collectionModel, out productInfoString, deviceContainerType))
            {
                // dropping a custom rack of the same type
                if (CheckContainerTypes(deviceContainerType, productInfoString))
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return true;
                }
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return true;
            }

            // IsAnyDeviceDragged is false only for a device list that is present but empty, so
            // such a drop is refused.
            if (!IsAnyDeviceDragged(e.Data))
            {
                // dropping anything other than single devices onto a custom rack or array.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return true;
            }

            // dropping a collection of individual devices
            if (GetDraggedArrayDevices(e.Data, out discoveredDevices) || GetDraggedCustomRackGroup(e.Data, out discoveredDevices))
            {
                if (discoveredDevices.Count > 0)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return true;
                }
            }
            return base.BlockConflictingDrag(e);
        }

        /// <summary>
        /// Matches one dropped device to this venue device. The device type must be equivalent, or
        /// nothing happens.
        /// </summary>
        protected override void TryMatchDroppedDevice(DragEventArgs e, string dataFormatType)
        {
            IDiscoveredDeviceModel discoveredDevice = e.Data.GetData(dataFormatType) as IDiscoveredDeviceModel;
            IAddressableDevice venueModel = _model as IAddressableDevice;
            if (discoveredDevice == null || venueModel == null)
            {
                return;
            }
            if (!_prodInfo.IsEquivalentClassName(discoveredDevice.ClassName, ClassName))
            {
                return;
            }
            IPMPreferences prefs = _prefsContainer.Prefs as IPMPreferences;
            // With venue addresses kept, the match is recorded first. Data is sent now if the
            // addresses already agree, or otherwise deferred until the readdressed device reports
            // matched.
            if (prefs != null && prefs.MatchDevicesUsesVenueNodeAddresses)
            {
                // We're sending the initial data after readdressing, and possibly the changed
                //  address when we save the preset. Once we verify that the firmware acknowledges
                //  our request to go online, then we request a second sync to handle circuits
                //  sample rate discrepancies.  
                bool hasSameAddress = discoveredDevice.Address.Equals(venueModel.Address);
                MatchAndNotify(discoveredDevice, venueModel);
                if (hasSameAddress)
                {
                    // We don't need to readdress the device
                    SendDataWithoutWait(discoveredDevice);
                }
                else
                {
                    // After readdressing, for some reason, preset does not get sent from the
                    //  event we subscribed to. We're watching this variable instead.
                    _needSyncForDevice = venueModel.Address;
                }
                return;
            }
            // Without venue addresses, any offline node already holding the discovered address is
            // moved to a free address first. This node then takes that address, is marked matched
            // and gets its data, so no two venue nodes share an address.
            TryReadressOfflineNode(discoveredDevice.Address);
            _nodeAggregator.PMUpdateVenueNodeAddress(venueModel.Address, discoveredDevice.Address);
            _nodeAggregator.MatchDevice(discoveredDevice.Address, true);
            SendDataWithoutWait(discoveredDevice);
        }

        /// <summary>
        /// After the base handling, a device reported as matched may trigger a deferred data send.
        /// </summary>
        protected override void IsMatchedChanged(IAddressableDevice device)
        {
            base.IsMatchedChanged(device);
            TrySendData(device);
        }

        /// <summary>
        /// When ApplicationState.IsPerformanceManager is set, this shows a WPF box whose icon
        /// depends on the dialog type, with Stop for any type not listed. Otherwise the base dialog
        /// is used.
        /// </summary>
        protected override void DisplayDialogBoxWithOKResponse(DialogType dialogType, string title, string message)
        {
            if (ApplicationState.IsPerformanceManager)
            {
                WPFMessageBoxImage msgBoxImage;
                switch (dialogType)
                {
                    case DialogType.WrongDevice:
                        msgBoxImage = WPFMessageBoxImage.Information;
                        break;
                    case DialogType.UnableToMatch:
                        msgBoxImage = WPFMessageBoxImage.Exclamation;
                        break;

                    case DialogType.UnableToTalk:
                        msgBoxImage = WPFMessageBoxImage.Warning;
                        break;

                    case DialogType.ResidualChannel:
                        msgBoxImage = WPFMessageBoxImage.Question;
                        break;

                    default:
                        msgBoxImage = WPFMessageBoxImage.Stop;
                        break;
                }
                WPFMessageBox.Show(title, message, WPFMessageBoxButtons.OK, msgBoxImage);
                return;
            }
            base.DisplayDialogBoxWithOKResponse(dialogType, title, message);
        }

        /// <summary>
        /// When that flag is set, the user is asked in a Yes/No box and only Yes returns true. The
        /// method is also handed as the reassign callback to AddMatchedDevice.
        /// </summary>
        protected override bool PromptToReassignNodeAddress(string message)
        {
            if (ApplicationState.IsPerformanceManager)
            {
                WPFMessageBoxResult result = WPFMessageBox.Show("Match Device ID Conflict", message, WPFMessageBoxButtons.YesNo_Question, WPFMessageBoxImage.Exclamation);
                return result.Equals(WPFMessageBoxResult.Yes);
            }
            return base.PromptToReassignNodeAddress(message);
        }
        /// <summary>
        /// DeviceIsLocating depends on Node.Online, so a change in online status must re-raise it.
        /// </summary>
        protected override void DeviceViewModel_INodeOnlineStatusChanged(INode node)
        {
            base.DeviceViewModel_INodeOnlineStatusChanged(node);
            NotifyOfPropertyChange(() => DeviceIsLocating);
        }
        #region Matching Helpers
        /// <summary>
        /// The first pass matches each pair and records whether its data send must wait. The second
        /// pass then sends data or sets the wait on each device's own view model, once every pair
        /// has been matched.
        /// </summary>
        private void MatchAndSyncDiscoveredWithOfflineDevices(IEnumerable<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            Dictionary<Tuple<IDiscoveredDeviceModel, IVenueDevice>, bool> needSyncDictionary =
                new Dictionary<Tuple<IDiscoveredDeviceModel, IVenueDevice>, bool>();
            foreach (Tuple<IDiscoveredDeviceModel, IVenueDevice> vp in matchables)
            {
                IAddressableDevice venueDevice = vp.Item2 as IAddressableDevice;
                IHavePMSyncRequest deviceVM = _deviceWindowHelper.GetDevice(vp.Item2) as IHavePMSyncRequest;
                IPMPreferences prefs = _prefsContainer.Prefs as IPMPreferences;
                if (venueDevice != null)
                {
                    Node node = NodeCollectionManager.Instance.GetNodeByAddress(venueDevice.Address);
                    // A venue device whose node is already online is left out of the match and the
                    // sync.
                    if (node != null && node.Online)
                    {
                        continue;
                    }
                }

                if (deviceVM != null && prefs != null && prefs.MatchDevicesUsesVenueNodeAddresses)
                {
                    // True in the dictionary means the addresses differ. The device will then be
                    // readdressed, so its send is deferred through NeedSyncForDevice.
                    bool hasSameAddress = vp.Item1.Address.Equals(venueDevice.Address);
                    _nodeAggregator.AddMatchedDevice(vp.Item1.Address, venueDevice, PromptToReassignNodeAddress);
                    needSyncDictionary.Add(vp, !hasSameAddress);
                }
                else if (deviceVM != null && prefs != null && !prefs.MatchDevicesUsesVenueNodeAddresses)
                {
                    // Any offline node holding the discovered address is moved away, then the
                    // venue node takes that address. These pairs can be sent at once.
                    TryReadressOfflineNode(vp.Item1.Address);
                    _nodeAggregator.PMUpdateVenueNodeAddress(venueDevice.Address, vp.Item1.Address);
                    _nodeAggregator.MatchDevice(vp.Item1.Address, true);
                    needSyncDictionary.Add(vp, false);
                }
            }

            foreach (KeyValuePair<Tuple<IDiscoveredDeviceModel, IVenueDevice>, bool> kvp in needSyncDictionary)
            {
                var venueDevice = kvp.Key.Item2 as IAddressableDevice;
                IHavePMSyncRequest deviceVM = _deviceWindowHelper.GetDevice(kvp.Key.Item2) as IHavePMSyncRequest;
                if (venueDevice != null && deviceVM != null)
                {
                    // Deferred pairs send later, from TrySendData on the device's own view model.
                    // The others send now.
                    if (kvp.Value)
                    {
                        deviceVM.NeedSyncForDevice = venueDevice.Address;
                    }
                    else
                    {
                        deviceVM.SendDataWithoutWait(kvp.Key.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether this device lives in an array and the data object holds array devices, to determine
        ///  whether they are a possible collection to match.
        /// </summary>
        /// <param name="dragData">The data object holding dragged things</param>
        /// <param name="discoveredDevices">A list of devices in dragData if all were of the same type</param>
        /// <returns>true if the dragged devices can be matched into the array</returns>
        private bool GetDraggedArrayDevices(IDataObject dragData, out List<IDiscoveredDeviceModel> discoveredDevices)
        {
            // This device's own container must be an array type. Only the first dragged device is
            // checked for an array container type.
            discoveredDevices = null;
            if (Model.ContainerType == DeviceContainerType.VerticalArray ||
                Model.ContainerType == DeviceContainerType.VerticalReversedArray ||
                Model.ContainerType == DeviceContainerType.ArrayHybrid
            )
            {
                if (dragData.GetDataPresent(typeof(List<IDiscoveredDeviceModel>)))
                {
                    discoveredDevices = dragData.GetData(typeof(List<IDiscoveredDeviceModel>)) as List<IDiscoveredDeviceModel>;
                    if (discoveredDevices != null &&
                        discoveredDevices.Count > 0 &&
                        discoveredDevices[0].ProductInfo != null &&
                        discoveredDevices[0].ProductInfo.DeviceInfo != null
                    )
                    {
                        if (discoveredDevices[0].ProductInfo.DeviceInfo.ContainerType == DeviceContainerType.VerticalArray ||
                            discoveredDevices[0].ProductInfo.DeviceInfo.ContainerType == DeviceContainerType.VerticalReversedArray ||
                            discoveredDevices[0].ProductInfo.DeviceInfo.ContainerType == DeviceContainerType.ArrayHybrid)

                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false only when a device list is present but null or empty. Any other drag data
        /// counts as devices being dragged.
        /// </summary>
        private bool IsAnyDeviceDragged(IDataObject dragData)
        {
            if (dragData.GetDataPresent(typeof(List<IDiscoveredDeviceModel>)))
            {
                List<IDiscoveredDeviceModel> children = dragData.GetData(typeof(List<IDiscoveredDeviceModel>)) as List<IDiscoveredDeviceModel>;
                return children != null && children.Count > 0;
            }
            return true;
        }

        /// <summary>
        /// Finds a dragged discovered collection through the named interface. The first child
        /// decides the result: it must be a discovered device whose venue container type equals the
        /// requested one. The child count and its product info string are passed back.
        /// </summary>
        private bool CheckIfRackDraggedMatch(IDataObject dragData, out int childrenDeviceCount, out IDiscoveredCollectionModel collectionModel, out string productInfoString, DeviceContainerType deviceContainerType)
        {
            childrenDeviceCount = 0;
            collectionModel = null;
            productInfoString = string.Empty;
            string fmt;
            if (TeltaNexCommon.DoesIObjectDataImplementInterface(dragData, "Foundation.Interfaces.IDiscoveredCollectionModel", "VenueExp", out fmt))
            {
                collectionModel = dragData.GetData(fmt) as IDiscoveredCollectionModel;
                if (collectionModel != null && collectionModel.Container.Children != null && collectionModel.Container.Children.Count > 0)
                {
                    childrenDeviceCount = collectionModel.Container.Children.Count;
                    var modeler = collectionModel.Container.Children[0].Model as IDiscoveredDeviceModel;
                    if (modeler != null)
                    {
                        productInfoString = modeler.ProductInfo.ToString();
                        return modeler.VenueData != null && modeler.VenueData.ContainerType == deviceContainerType;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The custom-rack counterpart of GetDraggedArrayDevices. Again only the first dragged
        /// device's container type is checked.
        /// </summary>
        private bool GetDraggedCustomRackGroup(IDataObject dragData, out List<IDiscoveredDeviceModel> discoveredDevices)
        {
            discoveredDevices = null;
            if (Model.ContainerType == DeviceContainerType.Custom &&
                dragData.GetDataPresent(typeof(List<IDiscoveredDeviceModel>)))
            {
                discoveredDevices = dragData.GetData(typeof(List<IDiscoveredDeviceModel>)) as List<IDiscoveredDeviceModel>;
                if (discoveredDevices != null &&
                    discoveredDevices.Count > 0 &&
                    discoveredDevices[0].ProductInfo != null &&
                    discoveredDevices[0].ProductInfo.DeviceInfo != null &&
                    discoveredDevices[0].ProductInfo.DeviceInfo.ContainerType == DeviceContainerType.Custom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Orders nodes by container column, then row. X goes to the upper 16 bits, so X=1, Y=0
        /// gives 65536 and sorts after X=0, Y=3, which gives 3.
        /// </summary>
        private class ContainerPosComparerNode : IComparer<INode>
        {
            public int Compare(INode left, INode right)
            {
                int l = (left.VenueData.ContainerPosition.X << 16) | left.VenueData.ContainerPosition.Y;
                int r = (right.VenueData.ContainerPosition.X << 16) | right.VenueData.ContainerPosition.Y;
                return l - r;
            }
        }

        /// <summary>
        /// Orders discovered devices by the low 16 bits of the sortable hash, which hold X in the
        /// high byte and Y in the low byte. For example, X=1, Y=2 gives 0x0102 = 258.
        /// </summary>
        private class ContainerPosComparerMatch : IComparer<IDiscoveredDeviceModel>
        {
            public virtual int Compare(IDiscoveredDeviceModel left, IDiscoveredDeviceModel right)
            {
                int l = (int)(GetSortableContainerHash(left) & 0xFFFF);
                int r = (int)(GetSortableContainerHash(right) & 0xFFFF);
                return l - r;
            }

            /// <summary>
            /// Packs the container type into bits 32 and up, the container id from bit 16, and the
            /// X and Y positions as single bytes in bits 8 to 15 and 0 to 7.
            /// </summary>
            protected ulong GetSortableContainerHash(IDiscoveredDeviceModel deviceModel)
            {
                ulong hints = (ulong)((ushort)deviceModel.VenueData.ContainerType) << 32; // ContainerType
                hints |= (ulong)((deviceModel.VenueData.ContainerId << 16) |
                                ((byte)deviceModel.VenueData.ContainerPosition.X << 8) |
                                ((byte)deviceModel.VenueData.ContainerPosition.Y));
                return hints;
            }
        }

        /// <summary>
        /// Orders by the same X and Y position, then by HiQnet address. The position goes to the
        /// upper 16 bits and the address sits in the lower 16.
        /// </summary>
        private class ContainerPosNodeAddrMatch : ContainerPosComparerMatch
        {
            public override int Compare(IDiscoveredDeviceModel left, IDiscoveredDeviceModel right)
            {
                int l = (int)(((GetSortableContainerHash(left) & 0xFFFF) << 16) | left.Address);
                int r = (int)(((GetSortableContainerHash(right) & 0xFFFF) << 16) | right.Address);
                return l - r;
            }
        }


        /// <summary>
        /// Both lists are sorted so the in-line walk can pair them in a single pass. On a mismatch
        /// a warning is shown and nothing is matched.
        /// </summary>
        private void MatchGroupOfSpeakers(DragEventArgs e, List<IDiscoveredDeviceModel> discoveredDevices)
        {
            ICollectionViewModel collection = _container as ICollectionViewModel;
            if (collection != null && collection.Model != null)
            {
                // Get speakers on the model, sort them and put them in a list.
                List<INode> containedDevices = collection.Model.AllVenueDevices.OfType<INode>().ToList();
                containedDevices.Sort(new ContainerPosComparerNode());

                // We'll want to sort the discoveredDevices by ContainerId and ContainerPosition
                //  so that its easier to compare each.
                discoveredDevices.Sort(new ContainerPosComparerMatch());
                StringBuilder MessageBoxCaption;
                StringBuilder MessageBoxText;
                List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables;

                bool result = AreAllSpeakersToMatchInLine(discoveredDevices, containedDevices,
                    out MessageBoxText, out MessageBoxCaption, out matchables);

                if (!result)
                {
                    WPFMessageBox.Show(MessageBoxCaption.ToString(), MessageBoxText.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                    return;
                }
                MatchAndSyncDiscoveredWithOfflineDevices(matchables);
            }
            // The drop is marked handled even when the collection is missing, but not when the
            // warning box returned early.
            e.Handled = true;
        }
        /// <summary>
        /// Same flow as MatchGroupOfSpeakers, but the discovered devices are sorted by position and
        /// then address, and pairing goes by summed rack heights.
        /// </summary>
        private void MatchGroupOfCustomRackAmplifiers(List<IDiscoveredDeviceModel> discoveredDevices)
        {
            ICollectionViewModel collection = _container as ICollectionViewModel;
            if (collection != null && collection.Model != null)
            {
                List<INode> containedDevices = collection.Model.AllVenueDevices.OfType<INode>().ToList();
                containedDevices.Sort(new ContainerPosComparerNode());

                // We'll want to sort the discoveredDevices by ContainerId and ContainerPosition
                //  so that its easier to compare each.
                discoveredDevices.Sort(new ContainerPosNodeAddrMatch());
                StringBuilder MessageBoxCaption;
                StringBuilder MessageBoxText;
                List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables;

                bool result = AreAllAmplifiersToMatchInLine(discoveredDevices, containedDevices,
                    out MessageBoxText, out MessageBoxCaption, out matchables);

                if (!result)
                {
                    WPFMessageBox.Show(MessageBoxCaption.ToString(), MessageBoxText.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                    return;
                }
                MatchAndSyncDiscoveredWithOfflineDevices(matchables);
            }
        }

        /// <summary>
        /// Walks both sorted lists with two indexes. Offline nodes before the discovered device's
        /// position are skipped, and the device is paired with the node at that position. An error
        /// stops the walk and fills the message; true means every discovered device was paired.
        /// </summary>
        private bool AreAllSpeakersToMatchInLine(List<IDiscoveredDeviceModel> discoveredDevices, List<INode> nodes, out StringBuilder msgBoxText, out StringBuilder msgBoxCaption, out List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            matchables = new List<Tuple<IDiscoveredDeviceModel, IVenueDevice>>();
            bool allOk = true;
            int containerIDX = 0;
            int onlineIDX = 0;
            msgBoxText = new StringBuilder();
            msgBoxCaption = new StringBuilder();

            while (true)
            {
                // End of Discovered devices indicates good 
                if (onlineIDX >= discoveredDevices.Count)
                {
                    break;
                }
                if (containerIDX >= nodes.Count)
                {
                    // No more offline speakers and discovered devices are left to match ERROR
                    allOk = false;
                    MakeCaptionPreamble(discoveredDevices, onlineIDX, msgBoxCaption);

                    // Use the position without regard to analog or networked device as we are only interested in manually moved devices.
                    msgBoxText.Append("The online device position ");
                    // A positive GriddedNodePosition is one-based and is shown as it is. Otherwise
                    // the zero-based ContainerPosition.Y is shown plus one.
                    msgBoxText.Append(discoveredDevices[onlineIDX].VenueData.GriddedNodePosition > 0
                        ? discoveredDevices[onlineIDX].VenueData.GriddedNodePosition.ToString(CultureInfo.InvariantCulture)
                        : (discoveredDevices[onlineIDX].VenueData.ContainerPosition.Y + 1).ToString(CultureInfo.InvariantCulture));
                    msgBoxText.AppendLine(" is larger than the container can hold.");

                    msgBoxText.AppendLine("Try clicking the \"Rack / Array\" column header to see all");
                    msgBoxText.AppendLine("the devices with the same container information together.");
                    break;
                }
                // Use the position without regard to analog or networked device as we are only interested in manually moved devices.
                int vvPos = discoveredDevices[onlineIDX].VenueData.GriddedNodePosition > 0 ? discoveredDevices[onlineIDX].VenueData.GriddedNodePosition - 1 : discoveredDevices[onlineIDX].VenueData.ContainerPosition.Y;
                if (containerIDX < vvPos)
                {
                    // Speakers in offline model move forward without match
                    containerIDX++;
                }
                else
                {
                    if (!NodeCollectionManager.Instance.IsEquivalentClassName(nodes[containerIDX].ClassName, discoveredDevices[onlineIDX].ClassName))
                    {
                        allOk = false;
                        MakeDropErrorMessagePreamble(discoveredDevices, nodes, containerIDX, onlineIDX, msgBoxText, msgBoxCaption);
                        msgBoxText.AppendLine("Device types do not match.");
                        msgBoxText.Append("Online device type is ");
                        msgBoxText.AppendLine(discoveredDevices[onlineIDX].ClassName);
                        msgBoxText.Append("Container device type is ");
                        msgBoxText.AppendLine(nodes[containerIDX].ClassName);
                        break;
                    }

                    matchables.Add(new Tuple<IDiscoveredDeviceModel, IVenueDevice>
                        (discoveredDevices[onlineIDX], nodes[containerIDX]));

                    onlineIDX++;
                    containerIDX++;
                }
            }
            return allOk;
        }

        /// <summary>
        /// Rack slots are counted in height units starting at 1. Nodes are skipped, adding their
        /// heights, until the running sum reaches the discovered device's Y. For example, with
        /// heights 2, 1, 2 and Y=3, node 0 is skipped (sum 3), then node 1 is paired (sum 4).
        /// </summary>
        private bool AreAllAmplifiersToMatchInLine(List<IDiscoveredDeviceModel> discoveredDevices, List<INode> nodes, out StringBuilder msgBoxText, out StringBuilder msgBoxCaption, out List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            matchables = new List<Tuple<IDiscoveredDeviceModel, IVenueDevice>>();
            bool allOk = true;
            int containerIDX = 0;
            int onlineIDX = 0;
            int sumHeights = 1;
            msgBoxText = new StringBuilder();
            msgBoxCaption = new StringBuilder();

            while (true)
            {
                // End of Discovered devices indicates good 
                if (onlineIDX >= discoveredDevices.Count)
                {
                    break;
                }
                if (containerIDX >= nodes.Count)
                {
                    // No more offline speakers and discovered devices are left to match ERROR
                    allOk = false;
                    MakeCaptionPreamble(discoveredDevices, onlineIDX, msgBoxCaption);
                    msgBoxText.Append("You may not match a greater quantity of discovered devices than exist in the destination Rack or Array.");
                    break;
                }
                // A null entry is an empty rack slot. Heights can no longer be summed, so the walk
                // stops with an error.
                if (nodes[containerIDX] == null)
                {
                    // Empty slot in the rack ERROR
                    allOk = false;
                    MakeCaptionPreamble(discoveredDevices, onlineIDX, msgBoxCaption);
                    msgBoxText.Append("There are either empty spaces or inconsistent amplifier heights in your rack. Reconfigure the rack.");
                    break;
                }
                if (sumHeights < discoveredDevices[onlineIDX].VenueData.ContainerPosition.Y)
                {
                    // Amplifier conditions
                    sumHeights += (int)nodes[containerIDX].RackHeightUnits;
                    containerIDX++;
                }
                else
                {
                    if (!NodeCollectionManager.Instance.IsEquivalentClassName(nodes[containerIDX].ClassName, discoveredDevices[onlineIDX].ClassName))
                    {
                        allOk = false;
                        MakeDropErrorMessagePreamble(discoveredDevices, nodes, containerIDX, onlineIDX, msgBoxText, msgBoxCaption);
                        msgBoxText.AppendLine("Device types do not match.");
                        msgBoxText.Append("Online device type is ");
                        msgBoxText.AppendLine(discoveredDevices[onlineIDX].ClassName);
                        msgBoxText.Append("Container device type is ");
                        msgBoxText.AppendLine(nodes[containerIDX].ClassName);
                        break;
                    }

                    matchables.Add(new Tuple<IDiscoveredDeviceModel, IVenueDevice>
                        (discoveredDevices[onlineIDX], nodes[containerIDX]));

                    sumHeights += (int)nodes[containerIDX].RackHeightUnits;
                    onlineIDX++;
                    containerIDX++;
                }
            }
            return allOk;
        }

        /// <summary>
        /// Builds a caption of the form "HiQnet Address N - name". The extension is stripped from
        /// the name, and the full name is used if stripping leaves nothing.
        /// </summary>
        private void MakeCaptionPreamble(List<IDiscoveredDeviceModel> discoveredDevices, int onlineIDX, StringBuilder msgBoxCaption)
        {
            msgBoxCaption.Append("HiQnet Address ");
            msgBoxCaption.Append(discoveredDevices[onlineIDX].Address.ToString(CultureInfo.InvariantCulture));
            msgBoxCaption.Append(" - ");
            var fileName = Path.GetFileNameWithoutExtension(discoveredDevices[onlineIDX].Name);
            msgBoxCaption.Append(string.IsNullOrEmpty(fileName) ? discoveredDevices[onlineIDX].Name : fileName);
        }

        /// <summary>
        /// Reports both addresses and the container position, shown one-based as vvIDX plus one.
        /// </summary>
        private void MakeDropErrorMessagePreamble(List<IDiscoveredDeviceModel> discoveredDevices, List<INode> nodes, int vvIDX, int onlineIDX, StringBuilder msgBoxText, StringBuilder msgBoxCaption)
        {
            MakeCaptionPreamble(discoveredDevices, onlineIDX, msgBoxCaption);

            msgBoxText.Append("Online device at address ");
            msgBoxText.Append(discoveredDevices[onlineIDX].Address.ToString(CultureInfo.InvariantCulture));
            msgBoxText.Append(" does not match container device at address ");
            msgBoxText.Append(nodes[vvIDX].Address.ToString(CultureInfo.InvariantCulture));
            msgBoxText.Append(" position ");
            msgBoxText.Append((vvIDX + 1).ToString(CultureInfo.InvariantCulture));
            msgBoxText.AppendLine(".");
        }

        /// <summary>
        /// Sends only for the device whose address is awaited, once it is matched and no match is
        /// in progress. Resetting the field to 0 stops a repeated matched notice from sending
        /// again.
        /// </summary>
        private void TrySendData(IAddressableDevice device)
        {
            // Once we match the device we can finally send the data, if the device _needsSync
            if (_needSyncForDevice.Equals(device.Address) && device.IsMatched && !_matching)
            {
                ISynchronizeDevices syncViewModel = _networkSynchronizationViewModel as ISynchronizeDevices;
                syncViewModel?.Send();
                _needSyncForDevice = 0;
                _pmGoOnlineVerification.CheckFirmwareStatus(device.Address);
            }
        }
        #endregion Matching Helpers

        #region Device Rear Firing Support

        /// <summary>
        /// Adds the device to or removes it from the container grid's rear-firing set and swaps the
        /// image. It then copies the state to the mirrored device and to aliased containers. This
        /// needs Model.Parent whenever the venue view model exists.
        /// </summary>
        private void UpdateCardiodSettings()
        {
            ICircuitableContainerViewModel associatedContainer = null;
            if (_pmVenueVM != null)
            {
                associatedContainer = _pmVenueVM.Find(Model.Parent.Key) as ICircuitableContainerViewModel;
            }
            if (associatedContainer == null)
            {
                return;
            }
            if (_isRearFiring)
            {
                associatedContainer.CircuitGridModel.AddRearFiringItem(Model);
            }
            else
            {
                associatedContainer.CircuitGridModel.RemoveRearFiringItem(Model);
            }

            SetFrontRearDeviceImage(_isRearFiring);

            if (associatedContainer.CircuitGridModel.AssociatedRackOrientation == HouseOrientation.Downstage)
            {
                var associatedSpeakerArray = associatedContainer as PMSpeakerArrayViewModel;
                if (associatedSpeakerArray == null)
                {
                    return;
                }
                if (associatedSpeakerArray.IsMirrored)
                {
                    // In a mirrored downstage array, the opposite slot is slotCount - Y - 1. For
                    // example, with 8 slots and Y=2, the slot is 5. That device's setter returns
                    // once the value is equal, which ends the back-and-forth.
                    int startingStackPosition = Model.LocationHint.Y;
                    int mappingStackPosition = associatedSpeakerArray.GetSlotCount(Model.LocationHint.X) - startingStackPosition - 1;
                    PopulatedSpeakerArrayCellViewModel speakerArrayItem = associatedSpeakerArray.Stacks[Model.LocationHint.X].Items[mappingStackPosition] as PopulatedSpeakerArrayCellViewModel;
                    if (speakerArrayItem == null)
                    {
                        return;
                    }
                    IPMDeviceBaseViewModel pmDevice = speakerArrayItem.Model as IPMDeviceBaseViewModel;
                    if (pmDevice != null)
                    {
                        pmDevice.IsRearFiring = IsRearFiring;
                    }
                }
            }
            UpdateCardoidForAliases(associatedContainer);
        }

        /// <summary>
        /// Copies the rear-firing state to the device at the same row and aliased column in every
        /// other aliased container. A column or row left at -1 means this device is not in the
        /// grid, and nothing is done.
        /// </summary>
        private void UpdateCardoidForAliases(ICircuitableContainerViewModel adapter)
        {
            if (adapter == null || _updatingAliases)
            {
                return;
            }
            ICircuitableContainerViewModel container = adapter;
            ISpeakerCollectionBaseViewModel containerAdapter = adapter as ISpeakerCollectionBaseViewModel;
            if (containerAdapter == null)
            {
                return;
            }
            CircuitableGriddedNodeCollection circuitGridModel = adapter.CircuitGridModel;
            if (circuitGridModel == null)
            {
                return;
            }

            List<ICircuitableContainerViewModel> aliases =
                container.GetAliasedViewModels().Where(c => c != container).ToList();
            int containerColumn = -1, containerRow = -1;

            circuitGridModel.TryGetItemPosition(Key, ref containerColumn, ref containerRow);
            if (containerColumn == -1 || containerRow == -1)
            {
                return;
            }
            int alisedContainerColumn = circuitGridModel.AliasedColumn(containerColumn);
            // Set before the loop so the setters of aliased devices skip their own alias pass.
            // Those setters still update their own grid and image.
            _updatingAliases = true;
            foreach (ICircuitableContainerViewModel itemContainer in aliases)
            {
                if (itemContainer != container)
                {
                    var item = ((GriddedNodeCollection)(itemContainer.CircuitGridModel)).GetItemAtPosition(alisedContainerColumn, containerRow) as IVenueDevice;
                    if (item != null)
                    {
                        IPMDeviceBaseViewModel itemVM = _pmVenueVM.Find(item.Key) as IPMDeviceBaseViewModel;
                        if (itemVM != null)
                        {
                            itemVM.IsRearFiring = _isRearFiring;
                        }
                    }
                }
            }
            _updatingAliases = false;
        }
        #endregion Device Rear Firing Support

        #region Helper Methods
        /// <summary>
        /// Moves any venue node that holds the given address to a fresh address from the
        /// aggregator. This frees the address for the node being matched.
        /// </summary>
        private void TryReadressOfflineNode(ushort onlineNodeAddress)
        {
            Node existingNode = _nodeAggregator.Root.FindByAddress(onlineNodeAddress) as Node;
            if (existingNode != null)
            {
                ushort availableAddress = _nodeAggregator.GetNewNodeAddress();
                _nodeAggregator.PMUpdateVenueNodeAddress(existingNode.Address, availableAddress);
            }
        }

        /// <summary>
        /// Returns true to block the drop. An empty pair list always blocks. A VRack with fewer
        /// than MaxDeviceCountInVrack pairs also blocks, whatever the answer, but OK first clears
        /// the rack data in the discovered container so its devices can be matched one at a time.
        /// </summary>
        private bool BlockDropForDraggedVRack(IDiscoveredCollectionModel collectionModel, List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            if (matchables == null || matchables.Count <= 0)
            {
                return true;
            }
            Tuple<IDiscoveredDeviceModel, IVenueDevice> tupe = matchables[0];

            IDiscoveredDeviceModel devModel = tupe.Item1;
            IPMDiscoveredRackExplorerItem model = collectionModel.Container as IPMDiscoveredRackExplorerItem;

            if (devModel != null && model != null && devModel.VenueData.ContainerType == DeviceContainerType.VRack && matchables.Count < MaxDeviceCountInVrack)
            {

                string message = string.Format("Not all devices within VRACK \"{0}\" have been discovered\nDo you wish to reset the rack information in the\ndiscovered devices so they can be matched individually?", model.ClassName);
                // The flag is raised for the duration of the modal box and cleared afterwards.
                NodeCollectionManager.Instance.IsMessageBoxUp = true;

                WPFMessageBoxResult msgBoxResult = WPFMessageBox.Show("Match Devices", message, WPFMessageBoxButtons.OKCancel, WPFMessageBoxImage.Warning);

                if (msgBoxResult == WPFMessageBoxResult.OK)
                {
                    model.RemoveAllNodesFromContainer();
                }

                NodeCollectionManager.Instance.IsMessageBoxUp = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when Idle is entered and DesignDownload or Matching is among the modes just
        /// left.
        /// </summary>
        private bool IsLeavingOnlineMode(IModeEnteredMessage message)
        {
            return (message != null &&
                    message.CallingMode.Equals(PMPreShowWorkflow.Idle) &&
                    (message.ModesLeft.Contains(PMPreShowWorkflow.DesignDownload) ||
                     message.ModesLeft.Contains(PMPreShowWorkflow.Matching)));
        }

        /// <summary>
        /// The parent must have the given container type, and the dragged product info string must
        /// equal this device's product info string.
        /// </summary>
        private bool CheckContainerTypes(DeviceContainerType deviceContainerType, string productInfoString)
        {
            IHaveContainerType model = Model.Parent;
            if (model != null && model.ContainerType == deviceContainerType && productInfoString.Equals(Model.ProductInfo.ToString()))
            {
                return true;
            }
            return false;
        }
        #endregion Helper Methods

        #endregion Device Grid Matching

        /// <summary>
        /// The explicit interface member forwards both get and set to the base class's
        /// DisplayOptionsProxy.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }
    }
}
