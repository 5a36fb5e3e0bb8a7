/*
 * Presents one venue device on the venue canvas and in the explorer and property grid, wrapping an
 * IVenueDevice model and translating node, session, mode and preference events into
 * property-change notifications for the view. The constructor wires every event source, and
 * Dispose removes those same subscriptions. Online status, matching, locating and addressing are
 * read from the model and node collection at each get. The shared _matching flag decides whether
 * an unresolved IP address reads "Matching..." or "Offline". Drag-and-drop lets the user match
 * discovered devices, or whole discovered containers, to venue devices by class name, position,
 * creation settings and lock state; other drags go to the audio routing helper. Edits to name and
 * Device ID are applied only in OFFLINE mode and only when the current user holds the right
 * permission.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Caliburn.Micro;

using AccessControl;

using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Device;
using Foundation.Interfaces.Factories;

using NetworkUtils;

using TELTANEX.VALRIBEX.Storage;

using Utilities;

using TELTANEX.VALRIBEX.Controls;
using Utilities.ViewModels;

using Canvases = Utilities.Canvases;

namespace Venue.ViewModels
{
    /// <summary>
    /// The view model for an object in the venue overview.
    /// </summary>
    public class DeviceViewModel :
            Utilities.ViewModels.VenueItemViewModel<IVenueDevice>,
            IDeviceViewModel,
            IContainerChild, IHaveRackSize, IDoubleClickAction, ISearchSupport, IRouteAudioSupport,
            IHandle<ISessionChangedMessage>, IHandle<ApplicationPreferencesEvent>, IHandle,
            ISometimesAllMyPropertiesAreReadonly
    {
        #region members

        /// <summary>
        /// Bitmap shown for the device; chosen from the normal, alternate (monitor) or rotated
        /// bitmaps by the constructor, IsMonitor and SetupImage.
        /// </summary>
        protected ImageSource _image;
        protected ISupportChildSelection _container;
        /// <summary>
        /// Set from outside; each setter of the two routing flags notifies both flags and
        /// DeviceStateMediator so the view re-reads all three together.
        /// </summary>
        protected bool _isRoutedToBLUsource;
        protected bool _isRoutedToAVBsource;
        /// <summary>
        /// Filled as an out argument by GetOnlineNode when an event-log import starts; its
        /// IpAddress is handed to the import controller.
        /// </summary>
        protected ITCPNetInfo _netInfo;
        /// <summary>
        /// Width of the icon column, set by the view; IconPadding centres the device image within
        /// it.
        /// </summary>
        protected double _iconColumnWidth;
        /// <summary>
        /// Created once from the form factory; resolves IP addresses for IPAddress and carries out
        /// Device ID readdressing.
        /// </summary>
        protected ISingleAddresser _singleAddresser;
        protected readonly ISurfaceFactory _surfaceFactory;
        protected readonly IRouteAudioDeviceHelper _routeAudioDeviceHelper;
		protected readonly ProductInfoCollection _prodInfo;
		protected readonly INodeAggregator _nodeAggregator;
		protected readonly IFormFactory _formFactory;
		protected readonly INodeEvents _ncmEvents;
        protected readonly IFTPClientFactory _ftpClientFactory;
        protected readonly ILogEvents _logEvents;
        /// <summary>
        /// Non-null only while a RALRAREX node is online and its log import is running;
        /// ImportEventLogWhileOnline and Dispose create and dispose it.
        /// </summary>
        protected IImportRALRAREXEventLogController _importRALRAREXEventLogController;
        protected readonly IControlPanelFactory _controlPanelFactory;
        /// <summary>
        /// Null when the model is neither an INode nor a Storage.Device, because the constructor
        /// then only logs a failure.
        /// </summary>
        protected readonly object _networkSynchronizationViewModel;
        /// <summary>
        /// Replaced with a DeviceStateMediatorNullable for non-addressable models, so callers can
        /// use it without null checks.
        /// </summary>
        protected IDeviceStateMediator _deviceStateMediator;
        /// <summary>
        /// Resolved from the service locator in ConstructorInitialization; it supplies proxy-node
        /// rename, removal and address events, separate from _ncmEvents.
        /// </summary>
        INodeEvents _nodeEvents;
		/// <summary>
		/// Chooses the fallback text of IPAddress: true gives "Matching...", false gives "Offline".
		/// RaiseIsMatchedChanged and AddressChanged set it, and a resolved IPAddress clears it.
		/// </summary>
		protected bool _matching;
        /// <summary>
        /// Null when the model has no bitmap set; IsMonitor checks for that, but ImageHeight,
        /// ImageWidth and SetupImage read it directly.
        /// </summary>
        protected IDeviceWithBitmaps _deviceWithBitmaps;
        bool _isMonitor;
        /// <summary>
        /// Re-entrancy guard so the "Address out of range" warning is not stacked when the dialog
        /// itself triggers another readdress attempt.
        /// </summary>
        bool _alreadySettingAddress;
        /// <summary>
        /// Makes DeviceNameAddress look up the proxy node only on its first read.
        /// </summary>
        private bool _loaded;

        #endregion members

        #region construction

        /// <summary>
        /// Constructs a new view model instance for a VenueObject model
        /// </summary>
        public DeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory,
            ISurfaceFactory surfaceFactory, IEventAggregator events,
            IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper,
            ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory,
            IStateMachine stateMachine, INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory,
            INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator) :
                base(model, parent, viewModelFactory, events, stateMachine)
        {
            // Every injected dependency except model, parent and events is checked here; a single
            // ArgumentException is thrown whichever one is null.
            if (surfaceFactory == null ||
                controlPanelFactory == null ||
                routeAudioDeviceHelper == null ||
				prodInfo == null ||
				nodeAggregator == null ||
				formFactory == null ||
				stateMachine == null ||
				ncmEvents == null ||
                ftpClientFactory == null ||
                synchronizationVmFactory == null ||
                deviceStateMediator == null)
            {
                throw new ArgumentException("DeviceViewModel constructor");
            }
            // Registers the property-grid categories used by this class's [Category] attributes,
            // with their sort weights (General 100, Ethernet AV 200).
            IPropertyCategoryRegistry rtn = TeltaNexApplication.IPropertyCategoryRegistry;
            if (rtn != null)
            {
                rtn.RegisterCategory("General", 100);
                rtn.RegisterCategory("Ethernet AV", 200);
            }

			_surfaceFactory = surfaceFactory;
            _image = ImageHelpers.ImageSourceFromGdiImage(_model.ItemImage);
            _controlPanelFactory = controlPanelFactory;
            _routeAudioDeviceHelper = routeAudioDeviceHelper;
            // The audio routing helper is bound to this device only outside Performance Manager.
            if (!ApplicationState.IsPerformanceManager)
            {
                _routeAudioDeviceHelper.VenueDevice = model;
            }
			_prodInfo = prodInfo;
			_nodeAggregator = nodeAggregator;
			_formFactory = formFactory;
            _ncmEvents = ncmEvents;
            _ftpClientFactory = ftpClientFactory;
            // Must follow the _ftpClientFactory assignment, and ImportEventLogWhileOnline below
            // also relies on that field being set.
            _logEvents = ftpClientFactory.CreateLogEvents(); 

			_deviceStateMediator = deviceStateMediator;

			// Subscribing to the aggregator delivers ISessionChangedMessage and
			// ApplicationPreferencesEvent to the Handle methods.
			_events.Subscribe(this);

			_singleAddresser = _formFactory.Create();

            // Be sure to unsubscribe in Dispose()
            _ncmEvents.LegacyNodeAddressChanged += new LegacyNodeAddressChangedHandler(AddressChanged);
            // IsMatchedChanged is hooked twice on purpose with different handlers: IpChanged
            // refreshes the IP text and IsMatchedChanged stops locating.
            _ncmEvents.IsMatchedChanged += new IsMatchedChangedHandler(IpChanged);
            _ncmEvents.NodeOffline += new NodeOnlineOfflineHandler(OnNodeOffline);
            _ncmEvents.NodeOnline += new NodeOnlineOfflineHandler(OnNodeOnline);
			_ncmEvents.DeviceStateChanged += new DeviceStateChangedHandler(DeviceStateChanged);
			_ncmEvents.IsMatchedChanged += new IsMatchedChangedHandler(IsMatchedChanged);
            if (model is INode)
            {
                (model as INode).INodeOnlineStatusChanged += new INodeOnlineStatusChangedHandler(DeviceViewModel_INodeOnlineStatusChanged);
                // Starts the event-log import at once if the node is already online; later changes
                // arrive through INodeOnlineStatusChanged.
                ImportEventLogWhileOnline(model as INode);
                // Nodes get a synchronization view model keyed by node address; plain
                // Storage.Device models get one keyed by model key.
                _networkSynchronizationViewModel = synchronizationVmFactory.CreateNodeSynchronization((model as INode).Address, NetworkSynchronizationType.EthernetControlFull);
            }
            else if (model is global::Storage.Device)
            {
                _networkSynchronizationViewModel = synchronizationVmFactory.CreateNonNetworkSynchronization(model.Key, NetworkSynchronizationType.EthernetControlFull);
            }
            else
            {
                TelnetLog.Fail("Could not create network synchonization view model for model");
            }

            // RALRAREX nodes receive the FTP client factory so they can reach the device over FTP
            // themselves.
            if (_model is ISoundwebLondonNode)
            {
                ((ISoundwebLondonNode)_model).FTPClientFactory = _ftpClientFactory;
            }
            
            // Registers with the state machine for the OFFLINE mode; mode changes come back
            // through Handle(IModeChangedMessage).
            _stateMachine.Subscribe(this, TeltaNexApplication.OFFLINE);
            // Only addressable devices feed their address to the injected mediator; for any other
            // model it is disposed and swapped for a do-nothing mediator.
            if (model is IAddressableDevice)
            {
                _deviceStateMediator.NodeAddress = (model as IAddressableDevice).Address;
            }
            else
            {
                _deviceStateMediator.Dispose();
                _deviceStateMediator = new DeviceStateMediatorNullable();
            }
            _deviceWithBitmaps = model as IDeviceWithBitmaps;
            HasRotatedImage = false;
            // SetupContextMenu reads _parent, which the base constructor has already set.
            SetupContextMenu();

            // Hooks the proxy-node events last, after all other fields are assigned.
            ConstructorInitialization();
        } // end constructor

        #endregion construction

        #region Explorer ViewModel

        /// <summary>
        /// Proxy node for preset recall; starts as address 0 with an empty name and is filled
        /// lazily by DeviceNameAddress.
        /// </summary>
        INameAndAddress _deviceNameAddress = new NameAndAddress(0, string.Empty);
		/// <summary>
		/// Called when device model IsMatched changed.  Stops the locate if the device
		/// was automatch locating and is set to NOT match.
		/// </summary>
		/// <param name="device">The device that changed.</param>
		protected virtual void IsMatchedChanged(IAddressableDevice device)
		{
			// Acts only when the event is for this node's address and the node is now unmatched,
			// so a locate started by auto-locate is turned off.
			var node = _model as INode;
			if (node != null && device != null && device.Address == node.Address &&
				!node.IsMatched)
            {
                node.Locate(false);
			}
		}

		/// <summary>
		/// The device state changed.  Notify the binding that the locating state changed.
		/// </summary>
		/// <param name="address">The address of the device</param>
		/// <param name="newState">The new state</param>
		void DeviceStateChanged(ushort address, enDeviceState newState)
		{
			// Filters the global state event down to this node's address before telling the view
			// that Node and DeviceIsLocating may have changed.
			var node = _model as INode;
			if (node != null && node.Address == address)
			{
				NotifyOfPropertyChange(() => Node);
				NotifyOfPropertyChange(() => DeviceIsLocating);
			}
		}

        /// <summary>
        /// The INode reported online status changed.  Publish properties that have changed.
        /// </summary>
        /// <param name="node">The node</param>
        protected virtual void DeviceViewModel_INodeOnlineStatusChanged(INode node)
        {
            // Refreshes IP, offline and online bindings, then starts or stops the log import to
            // follow the new state.
            NotifyViewOnlineStatusChanged();
            ImportEventLogWhileOnline(node);
        }

        /// <summary>
        /// A RALRAREX node's event log is imported over FTP while it is online: its controller is
        /// made, with the node's current address, and queued on the throttle when the node is
        /// online, and taken off the throttle and disposed when it goes offline.
        /// </summary>
        void ImportEventLogWhileOnline(INode node)
        {
            // Only the out parameter of GetOnlineNode is needed; the detected node itself is not
            // used.
            IDetectedNode detectedNode;
            var ralrarexNode = node as ISoundwebLondonNode;
            // Start only when no controller exists yet, so repeated online notifications do not
            // create a second import.
            if (ralrarexNode != null && node.Online && _importRALRAREXEventLogController == null &&
                ralrarexNode.GetOnlineNode(out detectedNode, out _netInfo))
            {
                // Nodes that are also IHiQnetServerDevice get the server facade, which is given
                // the node as well.
                _importRALRAREXEventLogController = node is IHiQnetServerDevice
                    ? new ImportRALRAREXEventLogControllerServerFacade(_ftpClientFactory, node.Address, _netInfo.IpAddress, NodeCollectionManager.Synchronizer, node)
                    : new ImportRALRAREXEventLogControllerFacade(_ftpClientFactory, node.Address, _netInfo.IpAddress, NodeCollectionManager.Synchronizer);
                _importRALRAREXEventLogController.Start();
            }
            else if (!node.Online && _importRALRAREXEventLogController != null)
            {
                _importRALRAREXEventLogController.Dispose();
                _importRALRAREXEventLogController = null;
            }
        }

        /// <summary>
        /// IP address, ShowOffline and Online all derive from the node's online state, so they are
        /// refreshed together.
        /// </summary>
        void NotifyViewOnlineStatusChanged()
        {
            NotifyOfPropertyChange(() => IPAddress);
            NotifyOfPropertyChange(() => ShowOffline);
            NotifyOfPropertyChange(() => Online);
        }

        /// <summary>
        /// Context items depend on selection and container at the time of opening, so the binding
        /// is re-read just before the menu shows.
        /// </summary>
        public void OnContextMenuOpening()
        {
            NotifyOfPropertyChange(() => ContextMenuItems);
        }

        /// <summary>
        /// Clean up after shutdown of the application.  Unsubscribe all events.
        /// </summary>
        public override void Dispose()
        {
            // Undoes the constructor's subscriptions in the same groups; a handler left attached
            // would keep this view model reachable from the event sources.
            _events.Unsubscribe(this);
            _deviceStateMediator.Dispose();

            _ncmEvents.LegacyNodeAddressChanged -= AddressChanged;
            _ncmEvents.IsMatchedChanged -= IpChanged;
            _ncmEvents.NodeOffline -= OnNodeOffline;
            _ncmEvents.NodeOnline -= OnNodeOnline;
			_ncmEvents.DeviceStateChanged -= DeviceStateChanged;
			_ncmEvents.IsMatchedChanged -= IsMatchedChanged;

            // Null check because _nodeEvents is set only in ConstructorInitialization.
            if (_nodeEvents != null)
            {
                _nodeEvents.ElementNameChanged -= OnElementNameChanged;
                _nodeEvents.ElementRemoved -= OnElementRemoved;
                _nodeEvents.LegacyNodeAddressChanged -= OnNodeAddressChanged;
            }

            // Unsubscribe from any events in view representing this device
            INode node = _model as INode;
            if (node != null)
            {
                node.INodeOnlineStatusChanged -= DeviceViewModel_INodeOnlineStatusChanged;
            }
            
            // Stops a running log import so the controller doesn't outlive the view model.
            if (_importRALRAREXEventLogController != null)
            {
                _importRALRAREXEventLogController.Dispose();
                _importRALRAREXEventLogController = null;
            }

            // Base disposal runs last, after all subscriptions of this class are removed.
            base.Dispose();
        }

        #endregion

        [Browsable(false)]
        public IDeviceStateMediator DeviceStateMediator { get { return _deviceStateMediator; } }
        /// <summary>
        /// In Performance Manager every device uses the base rule; elsewhere devices shown inside a
        /// VRackViewModel cannot be selected, and CanDoubleClickNonSelectable lets them still open
        /// on double-click.
        /// </summary>
        public override bool IsSelectable
        {
            get
            {
                if (ApplicationState.IsPerformanceManager)
                {
                    return base.IsSelectable;
                }
                else
                {
                    return !(Parent is VRackViewModel) && base.IsSelectable;
                }
            }
        }

        /// <summary>
        /// Gets or sets the container holding this device.
        /// </summary>
        [Browsable(false)]
        public ISupportChildSelection Parent
        {
            get
            {
                return _container;
            }
            set
            {
                // Notifies IsInContainer too, since it is computed from this field.
                _container = value;
                NotifyOfPropertyChange(() => Parent);
                NotifyOfPropertyChange(() => IsInContainer);
            }
        }
        
        /// <summary>
        /// Gets or sets true if this device view model is actually a monitor.
        /// </summary>
        public bool IsMonitor
        {
            get
            {
                return _isMonitor;
            }
            set
            {
                // Setting the same value does nothing. When it changes, the monitor image is used
                // only if an alternate bitmap exists, otherwise the normal bitmap; no property
                // change is raised for Image here.
                if (value != _isMonitor)
                {
                    _isMonitor = value;
                    if (_deviceWithBitmaps != null)
                    {
                        if (_isMonitor && _deviceWithBitmaps.ItemAlternateBitmapSource != null)
                        {
                            _image = _deviceWithBitmaps.ItemAlternateBitmapSource;
                        }
                        else
                        {
                            _image = _deviceWithBitmaps.ItemBitmapSource;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When true, ImageWidth and ImageHeight swap the model image's width and height, and
        /// SetupImage picks the rotated bitmap.
        /// </summary>
        public bool HasRotatedImage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is routed to the BLU audio source.
        /// </summary>
        [Browsable(false)]
        public bool IsRoutedToBLUSource
        {
            get
            {
                return _isRoutedToBLUsource;
            }
            set
            {
                _isRoutedToBLUsource = value;
                NotifyOfPropertyChange(() => IsRoutedToAVBSource);
                NotifyOfPropertyChange(() => IsRoutedToBLUSource);
                NotifyOfPropertyChange(() => DeviceStateMediator);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device is routed to the AVB audio source.
        /// </summary>
        [Browsable(false)]
        public bool IsRoutedToAVBSource
        {
            get
            {
                return _isRoutedToAVBsource;
            }
            set
            {
                _isRoutedToAVBsource = value;
                NotifyOfPropertyChange(() => IsRoutedToAVBSource);
                NotifyOfPropertyChange(() => IsRoutedToBLUSource);
                NotifyOfPropertyChange(() => DeviceStateMediator);
            }
        }

        [Browsable(false)]
        public override Brush SelectionBrush
        {
            // No brush at all while unselected; selected devices share the selection canvas brush.
            get { return !_isSelected ? null : Canvases.SelectionCanvas.SelectionBrush; }
        }

        [Browsable(false)]
        public bool IsInContainer
        {
            get
            {
                return _container != null;
            }
        }

        /// <summary>
        /// Always true here; the setter ignores its value.
        /// </summary>
        [Browsable(false)]
        public virtual bool ShouldShowIPAddress
        {
            get
            {
                return true;
            }
            set
            {
                //Do nothing
            }
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Base selection is applied first; then selecting (not deselecting) clears any
                // flashing state the mediator holds.
                base.IsSelected = value;
                // When a device is selected, remove any associated FLASHING state
                if (value)
                {
                    _deviceStateMediator.ClearFlashingState();
                }    
                var node = _model as INode;
                if (node != null)
				{
					// A matched node is told the new selection state so auto-locate can follow it,
					// both on and off.
					if (node.IsMatched)
					{
						node.LocateIfAutoLocateIsOn(value);
					}
                }
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
        }

        [Browsable(false)]
        public bool AreAllMyPropertiesReadonly
        {
            get
            {
                // True only when a session and a user both exist and that user lacks
                // VENUE_REMOVESURFACEOBJECT; with no session or no user it is false.
                var currentSession = AccessControlProvider.Manager.CurrentSessionAccessor;
                return (currentSession != null) && (currentSession.CurrentUser != null) && (!currentSession.CurrentUser.CanUserDoGuiFunction(GuiFunctionIndexes.VENUE_REMOVESURFACEOBJECT));
            }
        }

        #region Explorer ViewModel

        /// <summary>
        /// Gets an interface off the model, throwing if the _model doesn't implement the interface.
        /// </summary>
        [Browsable(false)]
        public INodeOperations Node
        {
            get
            {
                // Callers that may hold non-node models must test the model type first, as
                // DeviceIsLocating does, to avoid this exception.
                var rtn = _model as INodeOperations;
                if (rtn == null) throw new InvalidCastException("VenueDeviceModel model object is not a device");
                return rtn;
            }
        }

        [Browsable(false)]
        public virtual bool DeviceIsLocating
        {
            get
            {
                // Guards the Node getter, which would throw for a model that isn't
                // INodeOperations.
                if (!(_model is INodeOperations)) return false;
                return Node.IsLocateOn;
            }
		}

        [Browsable(false)]
        public bool Online
        {
            get
            {
                var node = _model as INode;
                // Non-node models always read as offline, so ShowOffline is true for them.
                return node != null && node.Online;
            }
        }

        [Browsable(false)]
        public virtual bool ShowOffline
        {
            get { return !Online; }
        }

        [Browsable(false)]
        public bool IsMatchDevicesMode
        {
            get
            {
                // Matching by drag and drop is allowed in the ONLINE and ONLINE_CONTROL modes
                // only.
                return _stateMachine.IsInMode(TeltaNexApplication.ONLINE) ||
                    _stateMachine.IsInMode(TeltaNexApplication.ONLINE_CONTROL);
            }
        }

        /// <summary>
        /// Gets or sets the device id used by the HiQNet system.
        /// </summary>
        [Category("General")]
        [Description("The Device ID of this device.")]
        [PropertyOrder(130)]
        [DisallowsMultiSelectionEditingAttribute]
        [SituationalReadonly("IsDeviceAddressEditable")]
        [DisplayName("Device ID")]
        public virtual string HiQNetAddress
        {
            get
            {
                // Non-addressable models show an empty Device ID.
                var node = _model as IAddressableDevice;
                if (node != null)
                    return HexOrDecimalAddressConverter.ConvertNodeAddress(node.Address, false);
                return string.Empty;
            }
            set
            {
                var node = _model as IAddressableDevice;
                if (node != null)
                {
                    // Writes outside OFFLINE mode are dropped silently; permission checks and
                    // range errors are handled in TryReaddressDeviceAddress.
                    if (!_stateMachine.IsInMode(TeltaNexApplication.OFFLINE))
                        return;	// should be a no-op.

                    TryReaddressDeviceAddress(value);
                }
            }
        }

        /// <summary>
        /// Gets the ip address of a device. (Read Only)
        /// </summary>
        [Browsable(false)]
        public virtual string IPAddress
        {
            get
            {
                // A matched node whose addresser result is not "Offline" shows that result and
                // clears _matching. A matched node reported "Offline" falls through to the
                // fallback text.
                var node = _model as IAddressableDevice;
                if (node != null && node.IsMatched)
                {
                    string address = _singleAddresser.GetIPAddress(node.Address);
                    if (!address.Equals("Offline"))
                    {
                        _matching = false;
                        // The addresser is queried a second time here for the returned value.
                        return _singleAddresser.GetIPAddress(node.Address);
                    }
                }
                else if (_model is IPassiveDeviceModel)
                {
                    // Passive devices show their own IP address, except Performance Manager
                    // operations clients, which show the file name of their executable path.
                    var model = _model as IPassiveDeviceModel;
                    return model.Category == DeviceCategory.PerformanceManagerOperationsClient
                           ? Path.GetFileName(model.ExecutablePath)
                           : model.IPAddress;
                }
                // the IP address is not known, the device is not matched, which most likely means it is "offline" at the moment and thus able to be rematched
                return _matching ? "Matching..." : "Offline";
            }
        }

        protected virtual void UpdateDeviceMarker(ushort nodeID, string reason)
        {
            // Virtual wrapper around the static marker update, so subclasses can redirect it.
            RALRAREX.Common.SoundwebLondonNode.UpdateMarker(nodeID, reason);
        }

        [Browsable(false)]
        protected INameAndAddress DeviceNameAddress
        {
            get
            {
                // Loaded once: if the node is not found, or the proxy address has no matching
                // node, the initial (0, empty) value stays and is not looked up again.
                if (!_loaded)
                {
                    var node = _model is IAddressableDevice
                                   ? NodeCollectionManager.Instance.GetNodeByAddress(
                                       (_model as IAddressableDevice).Address)
                                   : null;

                    if (node != null)
                    {
                        // get the proxy node
                        if (node.PresetProxy == 0)
                        {
                            // PresetProxy 0 means no proxy is set.
                            _deviceNameAddress = NameAndAddress.Empty;
                        }
                        else
                        {
                            // find the name of the proxy node with this address
                            var proxyNode = NodeCollectionManager.Instance.GetNodeByAddress(node.PresetProxy);
                            if (proxyNode != null)
                            {
                                _deviceNameAddress = new NameAndAddress(node.PresetProxy, proxyNode.Name);
                            }
                        }
                    }
                    _loaded = true;
                }
                return _deviceNameAddress;
            }
            set
            {
                // Null is stored as NameAndAddress.Empty. The marker is updated for the old proxy
                // address before the change and for the new one after it.
                INameAndAddress rhs = value ?? NameAndAddress.Empty;
                UpdateDeviceMarker(_deviceNameAddress.Address, "old proxy node changed");

                _deviceNameAddress = rhs;

                Node node = null;
                if (_model is IAddressableDevice)
                {
                    node = NodeCollectionManager.Instance.GetNodeByAddress((_model as IAddressableDevice).Address);
                }
                if (node != null)
                {
                    // Writes the new proxy address back to the node itself, so the choice survives
                    // beyond this view model.
                    node.PresetProxy = _deviceNameAddress.Address;
                }
                UpdateDeviceMarker(_deviceNameAddress.Address, "new proxy node changed");

                // The property grid is told to refresh "PresetProxy" when a grid exists.
                if (TeltaNexApplication.PropertyGrid != null)
                {
                    TeltaNexApplication.PropertyGrid.RefreshProperty(this, "PresetProxy");
                }
            }
        }

        /// <summary>
        /// Clears the proxy through the setter when the removed item is the proxy node, so node
        /// PresetProxy and markers are updated too.
        /// </summary>
        private void OnElementRemoved(IVenueItem item)
        {
            var node = item as INode;
            if (node != null && DeviceNameAddress.Address == node.Address)
            {
                DeviceNameAddress = NameAndAddress.Empty;
            }
        }

        /// <summary>
        /// A proxy rename only changes the cached name in place; the proxy address and node
        /// PresetProxy stay as they are.
        /// </summary>
        private void OnElementNameChanged(IVenueItem item, string oldName, string newName)
        {
            var node = item as INode;
            if (node != null && DeviceNameAddress.Address == node.Address)
            {
                DeviceNameAddress.Name = newName;
            }
        }

        /// <summary>
        /// Follows the proxy node to its new address by editing the cached value in place, without
        /// going through the setter.
        /// </summary>
        private void OnNodeAddressChanged(ushort oldAddress, ushort newAddress)
        {
            if (DeviceNameAddress.Address == oldAddress)
            {
                DeviceNameAddress.Address = newAddress;
            }
        }

        private void ConstructorInitialization()
        {
            // The null check keeps a second call from adding the same handlers twice.
            if (_nodeEvents == null)
            {
                _nodeEvents = ServiceLocator.Instance.GetService<INodeEvents>();
                _nodeEvents.ElementNameChanged += OnElementNameChanged;
                _nodeEvents.ElementRemoved += OnElementRemoved;
                _nodeEvents.LegacyNodeAddressChanged += OnNodeAddressChanged;
            } 
        }
    
        #endregion

        #region Add Venue

        [Browsable(false)]
        public IRouteAudioDeviceHelper AudioDeviceHelper
        {
            get
            {
                return _routeAudioDeviceHelper;
            }
        }

        [Description("The type of this device.")]
        [Category("General")]
        [PropertyOrder(120)]
        [DisplayName("Class Name")]
        public virtual string ClassName
        {
            get
            {
                return _model.ClassName;
            }
        }

        public override Rect ExtendedRectangleBounds
        {
            get
            {
                // Enlarges the base bounds so labels drawn around the image are part of the hit
                // and selection area.
                return AdjustExtendedBounds(base.ExtendedRectangleBounds);
            }
        }

        private Rect AdjustExtendedBounds(Rect rect)
        {
            // Only addressable devices have ID, name and IP labels, so other models keep the base
            // rectangle. Example with all three options on and rect (100, 50, 80, 40): width
            // 80+200=280, height 40+60=100, then X 100+(-200)=-100 and width 280+200=480. Rect is
            // a struct, so only the local copy changes.
            bool isAddressable = Model is IAddressableDevice;
            if (isAddressable)
            {
                if (DisplayOptions.IsShowingHiQnetAddresses)
                {
                    rect.Width += 200;
                }
                if (DisplayOptions.IsShowingDeviceNames)
                {
                    rect.Height += 60;
                }
                if (DisplayOptions.IsShowingIPAddresses)
                {
                    rect.X += IPLabelX;
                    rect.Width -= IPLabelX;
                }
            }
            return rect;
        }

        [Browsable(false)]
        public Point LabelPosition
        {
            get
            {
                var labels = Parent as ISupportChildLabels;
                if (labels != null)
                {
                    return labels.GetLabelPositions(this);
                }
                return default(Point);
            }
        }

        [Browsable(false)]
        public int IPLabelX
        {
            get
            {
                // Horizontal offset of the IP label from the device; negative, so it sits to the
                // left, and AdjustExtendedBounds uses it.
                return -200;
            }
        }

        [Browsable(false)]
        public Size RackUnits
        {
            get
            {
                // Models without IBasicDeviceInfo report Size.Empty, not a zero size.
                var info = _model as IBasicDeviceInfo;
                if (info != null)
                {
                    return new Size(info.RackWidthUnits, info.RackHeightUnits);
                }
                return Size.Empty;
            }
        }

        [Browsable(false)]
        public ImageSource Image
        {
            get
            {
                return _image;
            }
        }

        public int ImageHeight
        {
            get
            {
                // Monitor with an alternate image uses that image's size; a rotated image swaps
                // width and height, so a 100×40 image gives width 40 and height 100.
                if (IsMonitor && _deviceWithBitmaps.ItemAlternateImage != null)
                {
                    return _deviceWithBitmaps.ItemAlternateImage.Height;
                }
                if (HasRotatedImage)
                {
                    return Model.ItemImage.Width;
                }
                return Model.ItemImage.Height;
            }
        }

        public int ImageWidth
        {
            get
            {
                if (IsMonitor && _deviceWithBitmaps.ItemAlternateImage != null)
                {
                    return _deviceWithBitmaps.ItemAlternateImage.Width;
                }
                if (HasRotatedImage)
                {
                    return Model.ItemImage.Height;
                }
                return Model.ItemImage.Width;
            }
        }

        public override Rect RectangleBounds
        {
            get
            {
                // Position comes from the model's location hint; the size follows the image chosen
                // by ImageWidth and ImageHeight.
                return new Rect(_model.LocationHint.X, _model.LocationHint.Y, ImageWidth, ImageHeight);
            }
        }

        [Browsable(false)]
        public bool? IsMatched
        {
            get
            {
                // Null means the model is not addressable at all, which is different from false
                // (addressable but unmatched).
                var device = _model as IAddressableDevice;
                if (device == null)
                {
                    return null;
                }
                return device.IsMatched;
            }
            set
            {
                var device = _model as IAddressableDevice;
                if (device != null)
                {
                    // A null value counts as false; writing the current state does nothing, so no
                    // match change is triggered.
                    bool matched = value ?? false;
                    if (matched == device.IsMatched)
                    {
                        return;
                    }
                    device.IsMatched = matched;
                }
            }
        }

        protected virtual bool CanOpenPanels
        {
            get
            {
                // Panels open only outside the ONLINE and ONLINE_MONITOR modes and only when the
                // session allows device access.
                return !_stateMachine.IsInMode(TeltaNexApplication.ONLINE) &&
                    !_stateMachine.IsInMode(TeltaNexApplication.ONLINE_MONITOR) &&
                    IsDeviceAccessEnabled;
            }
        }

        [Browsable(false)]
        public override ReadOnlyObservableCollection<IMenuItemViewModel> ContextMenuItems
        {
            get
            {
                // A selected device shows its own menu. Otherwise the container's menu is shown
                // when the container has one, so a right-click on an unselected device inside a
                // container acts on the container.
                var items = new ReadOnlyObservableCollection<IMenuItemViewModel>(_contextMenuItems);
                if (IsSelected)
                {
                    return items;
                }
                var container = _container as IHaveContextMenu;
                if (container == null)
                {
                    return items;
                }
                return container.ContextMenuItems;
            }
        }

        protected override void SetupContextMenu()
        {
            base.SetupContextMenu();
            // The device-file items are added only when the parent surface is a venue view model;
            // their commands call that venue and take their enabled state from it.
            var venue = _parent as IVenueViewModel;
            if (venue != null)
            {
                _contextMenuItems.Add(new SeparatorViewModel());

                var openItem = new MenuItemViewModel("Open Device File...");
                openItem.Command = new RelayCommand(o => venue.OpenDeviceFile(), o => venue.CanOpenDeviceFile);
                _contextMenuItems.Add(openItem);

                var saveItem = new MenuItemViewModel("Save Device File...");
                saveItem.Command = new RelayCommand(o => venue.SaveDeviceFile(), o => venue.CanSaveDeviceFile);
                _contextMenuItems.Add(saveItem);
            }
        }

        [SituationalReadonly("IsNameEditable")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // Name writes outside OFFLINE mode are dropped silently, like Device ID writes.
                if (!_stateMachine.IsInMode(TeltaNexApplication.OFFLINE))
                    return;

                TryUpdateName(value);
            }
        }

        [Browsable(false)]
        public virtual bool IsDeviceAccessEnabled
        {
            get
            {
                // With no session every device is accessible; with a session the
                // VENUE_REMOVESURFACEOBJECT function decides.
                return Session == null || Session.IsAllowedGuiFunction(GuiFunctionIndexes.VENUE_REMOVESURFACEOBJECT);
            }
        }

        [Browsable(false)]
        public virtual bool IsDeviceAddressEditable
        {
            get
            {
                bool canModify = CurrentUserCanModifyDeviceInfoOnVenue();
                // Editable only with permission, in OFFLINE mode and outside kiosk mode; the
                // property grid reads this through SituationalReadonly on HiQNetAddress.
                return canModify && _stateMachine.IsInMode(TeltaNexApplication.OFFLINE) && !IsKioskModeActive;
            }
        }

        private static bool CurrentUserCanModifyDeviceInfoOnVenue()
        {
            // With no session, modification is allowed; with no current user, it is not.
            var session = CheckPoint.CurrentSession;
            if (session == null) return true;
            var user = session.CurrentUser;
            return user != null && user.CanUserDoGuiFunction(GuiFunctionIndexes.VENUE_MODIFYDEVICEINFO);
        }

        [Browsable(false)]
        public override bool IsNameEditable
        {
            get
            {
                bool canModify = CurrentUserCanModifyDeviceInfoOnVenue();
                return canModify && base.IsNameEditable;
            }
        }

        [Browsable(false)]
        public double DeviceNameMaxWidth
        {
            get
            {
                return 241;
            }
        }

        [Browsable(false)]
        public Size VenuePlacementMargin
        {
            get
            {
                // Width is whatever the name label overhangs the image plus the horizontal
                // margins; height is the vertical margins. Example for an image 80 wide: max(0,
                // 241-80) + 130 - (-220) = 161 + 350 = 511, height 52-1 = 51.
                return new Size(Math.Max(0, DeviceNameMaxWidth - RectangleBounds.Width) + DeviceMargin.Right - DeviceMargin.Left,
                    DeviceMargin.Bottom - DeviceMargin.Top);
            }
        }

        [Browsable(false)]
        public double IconColumnWidth
        {
            get
            {
                return _iconColumnWidth;
            }
            set
            {
                _iconColumnWidth = value;
                NotifyOfPropertyChange(() => IconColumnWidth);
            }
        }

        [Browsable(false)]
        public double IconPadding
        {
            get
            {
                // Centres the image in the icon column; column 120 and image 80 give (120-80)/2 =
                // 20 on each side.
                return (IconColumnWidth - RectangleBounds.Width) / 2;
            }
        }

        [Browsable(false)]
        public Thickness DeviceMargin
        {
            get
            {
                return new Thickness(-220, 1, 130, 52);
            }
        }

        [Browsable(false)]
        public override bool CanBringToFront
        {
            get
            {
                // A device inside a container of a supported container type, or any device in
                // ONLINE_WORKFLOW mode, cannot change its Z order; top-level devices can.
                if (_model.Parent != null)
                {
                    if (TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(_model.Parent.ContainerType) ||
                        _stateMachine.IsInMode(TeltaNexApplication.ONLINE_WORKFLOW))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Browsable(false)]
        public override bool CanSendToBack
        {
            get
            {
                if (_model.Parent != null)
                {
                    if (TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(_model.Parent.ContainerType) ||
                        _stateMachine.IsInMode(TeltaNexApplication.ONLINE_WORKFLOW))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Browsable(false)]
        public virtual bool CanDisplayDeviceLED
        {
            get
            {
                return !ApplicationState.IsPerformanceManager;
            }
        }

        [Browsable(false)]
        public object SynchronizationViewModel
        {
            get
            {
                return _networkSynchronizationViewModel;
            }
        }

        [Browsable(false)]
        private ushort Address
        {
            get
            {
                // 0 for models that are not addressable; CheckDevicePermissions treats that as
                // allowed.
                var device = _model as IAddressableDevice;
                if (device != null)
                {
                    return device.Address;
                }
                return 0;
            }
        }

        [Browsable(false)]
        public virtual bool IsAssociationOn
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Connect the window the user is dragging over, if it's a secondary source window
        /// </summary>
        /// <param name="e"></param>
		public virtual void HandleDrop(DragEventArgs e)
        {
            // Read-only devices swallow the drop before the compositing flag is touched.
            if (IsReadOnly)
            {
                e.Handled = true;
                return;
            }
			
			// Auto-compositing stays on for the whole drop; the finally block turns it off even on
			// the early returns and on exceptions.
			Caretaker.Instance.IsAutoCompositing = true;
			
			try
            {
                string actualFormat;
                if (e.Data.DoesIObjectDataImplementInterface("Foundation.Interfaces.IDiscoveredCollectionModel", "VenueExp", out actualFormat))
                {
                    // Discovered drops are ignored outside match mode.
                    if (!IsMatchDevicesMode)
                        return;
                    
                    var collection = e.Data.GetData(actualFormat) as IDiscoveredCollectionModel;
                    var matchables = DoDeviceTypesMatch(collection);
                    if (matchables != null)
                    {
                        // Keeps only pairs whose creation settings agree and whose discovered
                        // device is not locked, the same filter BlockConflictingDrag applies
                        // during drag-over.
                        matchables.RemoveAll(m => !ConfigurationSettingsMatch(m.Item1, m.Item2) || IsLocked(m.Item1));
                        TryMatchDroppedContainer(collection, matchables);
                    }                 
                }
                else if (e.Data.DoesIObjectDataImplementInterface("Foundation.Interfaces.IDiscoveredDeviceModel", "VenueExp", out actualFormat))
                {
                    if (!IsMatchDevicesMode)
                        return;

					TryMatchDroppedDevice(e, actualFormat);
                }
                else if (_stateMachine.IsInMode(TeltaNexApplication.ADD_MODE))
                {
                    _routeAudioDeviceHelper.HandleRouteAudioDeviceDragDrop(e);
                }
            }
            finally
			{
				Caretaker.Instance.IsAutoCompositing = false;
			}
        }

        protected virtual void TryMatchDroppedContainer(IDiscoveredCollectionModel collectionModel, List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> matchables)
        {
            foreach (var matchable in matchables)
            {
                // Each surviving pair is matched by the discovered device's address; the
                // aggregator calls PromptToReassignNodeAddress if a Device ID conflict needs a
                // decision.
                _nodeAggregator.AddMatchedDevice(matchable.Item1.Address, matchable.Item2 as IAddressableDevice, PromptToReassignNodeAddress);
            }
        }

        protected virtual void TryMatchDroppedDevice(DragEventArgs e, string dataFormatType)
        {
            var deviceModel = e.Data.GetData(dataFormatType) as IDiscoveredDeviceModel;
            var addressableModel = _model as IAddressableDevice;
            // Matches only when the class names are equivalent by product info and this model is
            // addressable.
            if (_prodInfo.IsEquivalentClassName(deviceModel.ClassName, ClassName) && addressableModel != null)
            {
                MatchAndNotify(deviceModel, addressableModel);
            }
        }

        protected void MatchAndNotify(IDiscoveredDeviceModel deviceModel, IAddressableDevice addressableNode)
        {
            // Computed before AddMatchedDevice so the comparison uses the addresses from before
            // matching; the address-changed message is published only when they differed.
            bool changed = deviceModel.Address != addressableNode.Address;
            _nodeAggregator.AddMatchedDevice(deviceModel.Address, addressableNode, PromptToReassignNodeAddress);
			
            _events.Publish(new ExplorerRefreshMessage(), null);

            // If the address of the device changed, send a NodeAddressChangedMessage.
            if (changed)
                _events.Publish(new NodeAddressChangedMessage(), null);
        }

		public void ChangeKey(VenueModelKeyChangedMessage message)
		{
			VenueItemViewModel<IVenueDevice> viewModel;
			// Moves the undo entry from the old key to the new one; with no entry under the old
			// key nothing changes.
			if (UndoableViewModels.TryGetValue(message.OldKey, out viewModel))
			{
				UndoableViewModels.Remove(message.OldKey);
				UndoableViewModels[message.NewKey] = viewModel;
			}
		}

        #endregion Add Venue

        /// <summary>
        /// Gets value indicating whether we can have a double click on the non-selectable item.
        /// </summary>
        /// <remarks>Get a double-click on a selectable item displayed in a rack</remarks>
        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get
            {
                // Lets rack-mounted devices, which IsSelectable excludes, still react to a
                // double-click.
                return Parent is VRackViewModel;
            }
        }

		public virtual void HandleDoubleClick(MouseButtonEventArgs e)
		{
            // The wait cursor is shown only while the panel is launched; ShowDeviceView and
            // LaunchPanel check CanOpenPanels again.
            if (CanOpenPanels)
            {
                using (new WaitCursor())
                {
                    ShowDeviceView();
                }
			}
		}

		public void HandleDragEnter(DragEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // Discovered-device drags are settled entirely by BlockConflictingDrag; only other
            // drags go on to the routing helper.
            if (BlockConflictingDrag(e))
                return;
					
			if (_stateMachine.IsInMode(TeltaNexApplication.ADD_MODE) || _stateMachine.IsInMode(TeltaNexApplication.LIVE_MODE))
			{
				_routeAudioDeviceHelper.HandleRouteAudioDeviceDragEnter(e);
			}
        }

        public void HandleDragOver(DragEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (BlockConflictingDrag(e))
                return;

            QuantityItem<IProductInfo> quantityItem;
			// A product dragged from the catalogue cannot be dropped onto a device that isn't
			// inside a ContainerViewModel.
			if (IsNakedDevice && 
                (quantityItem = e.Data.GetData(typeof(QuantityItem<IProductInfo>)) as QuantityItem<IProductInfo>) != null)
			{
				e.Effects = DragDropEffects.None;
				e.Handled = true;
				return;
			}

			if (_stateMachine.IsInMode(TeltaNexApplication.ADD_MODE) || _stateMachine.IsInMode(TeltaNexApplication.LIVE_MODE))
			{
				_routeAudioDeviceHelper.HandleRouteAudioDeviceDragOver(e);
			}
		}

        [Browsable(false)]
        public bool IsNakedDevice
        {
            get
            {
                // True for any parent that is not a ContainerViewModel, including a null parent.
                return Parent as ContainerViewModel == null;
            }
        }

        public void HandleDragLeave(DragEventArgs e)
        {
			if (IsReadOnly)
			{
                e.Effects = DragDropEffects.None;
                e.Handled = true;
				return;
			}

			// Unlike enter and over, leave always goes to the routing helper, whatever the mode or
			// drag data.
			_routeAudioDeviceHelper.HandleRouteAudioDeviceDragLeave(e);
		}

		public bool ItemMatch(string searchTerm, bool matchCase)
		{
			return this.SearchDeviceWithText(searchTerm, matchCase);
		}

		/// <summary>
		/// Open the panel.
		/// </summary>
		public virtual void ShowDeviceView()
		{
			if (CanOpenPanels)
			{
				LaunchPanel();
			}
		}

		/// <summary>Launch the control panel for this device, bringing the device to the top of the Z order.
		/// </summary>
		public virtual void LaunchPanel()
        {
			if (CanOpenPanels)
			{
				_controlPanelFactory.LaunchDevicePanel(_model, false);
			} 
        }

        /// <summary>
        /// Hack for POS IsMatched ...
        /// </summary>
        public void RaiseIsMatchedChanged()
        {
			// A matched device marks _matching so IPAddress shows "Matching..." rather than
			// "Offline" until the addresser reports a real address; IsMatched null or false clears
			// it.
			_matching = IsMatched ?? false;
			NotifyOfPropertyChange<bool?>(() => IsMatched);
			NotifyOfPropertyChange(() => IPAddress);
        }

        /// <summary>
        /// Hack for POS Name ...
        /// </summary>
        public void RaiseNameChanged()
        {
            NotifyOfPropertyChange(() => Name);
            if (TeltaNexApplication.PropertyGrid != null)
			{
				// The property grid is refreshed against the model, not this view model.
				TeltaNexApplication.PropertyGrid.RefreshProperty(_model, "Name");
			}
        }

        public void SetupImage()
        {
            // Same choice as the IsMonitor setter, plus the rotated bitmap when HasRotatedImage is
            // set; the view is not notified here.
            if (IsMonitor && _deviceWithBitmaps.ItemAlternateBitmapSource != null)
            {
                _image = _deviceWithBitmaps.ItemAlternateBitmapSource;
                return;
            }

            _image = HasRotatedImage ? _deviceWithBitmaps.ItemRotatedBitmapSource : _deviceWithBitmaps.ItemBitmapSource;
        }

		private void OnNodeOnline(IDetectedNode node)
		{
			NodeOnlineOffline(node);
		}

		private ushort MyNodeAddress
		{
			get
			{
				// 0 for models that are not addressable.
				ushort result = 0;
				var nodeTag = _model as IAddressableDevice;
				if (nodeTag != null)
				{
					result = nodeTag.Address;
				}
				return result;
			}
		}

		private void OnNodeOffline(IDetectedNode node)
		{
			NodeOnlineOffline(node);
		}

        private void NodeOnlineOffline(IDetectedNode node)
        {
            ushort nodeAddress = 0;
            // The node's address is compared with the displayed Device ID text parsed as a decimal
            // ushort; if that text doesn't parse, such as the empty ID of a non-addressable model,
            // no notification is raised.
            bool committed = ushort.TryParse(HiQNetAddress, out nodeAddress);
            if(committed)
            {
                if (node.NodeAddress.Equals(nodeAddress))
                {
                    NotifyViewOnlineStatusChanged();
                }
            }
        }

        /// <summary>
        /// Handles the NCM's IsMatchedChanged event.
        /// Raises the property changed on the IP address if it was this device.
        /// </summary>
        /// <param name="node">The device whose matched state changed</param>
        void IpChanged(IAddressableDevice node)
        {
            var nodeTag = _model as IAddressableDevice;
            // Reference comparison: only this exact model instance refreshes its IP text.
            if (nodeTag != null && node == nodeTag)
            {
                NotifyOfPropertyChange<string>(()=>IPAddress);
            }
        }

        /// <summary>
        /// Handles the NCM's LegacyNodeAddressChanged event.
        /// Raises the property changed on the address if it was the address of this venue node.
        /// </summary>
        /// <param name="nodeAddressOld">The prior address of the node.</param>
        /// <param name="nodeAddressNew">The new address of the node.</param>
        private void AddressChanged(ushort nodeAddressOld,  ushort nodeAddressNew)
        {
            var nodeTag = _model as IAddressableDevice;
            if (nodeTag == null) return;
            // Reacts only when this model already carries the new address; _matching then follows
            // the matched state of the node the aggregator holds at that address.
            if (nodeTag.Address == nodeAddressNew)
            {
                NotifyOfPropertyChange(() => HiQNetAddress);
                INode node = _nodeAggregator.GetByHiQnetAddress(nodeAddressNew);
                _matching = (node != null && node.IsMatched);
                NotifyOfPropertyChange(() => IPAddress);
				if (TeltaNexApplication.PropertyGrid != null)
				{
					TeltaNexApplication.PropertyGrid.RefreshProperty(this, "HiQNetAddress");
				}
            }
        }

		/// <summary>
		/// A device might need to order its change of name with the nodeaggregator changing device 
		/// Implement this method instead of changing the name directly to use the node aggregator.
		/// </summary>
		protected override void DoNameChangeHook(string newName)
		{
			// Addressable devices are renamed through the node aggregator; all other models use
			// the base rename.
			if(_model is IAddressableDevice)
			{
			    _nodeAggregator.ChangeElementName(_model, newName);
			}
			else
			{
				base.DoNameChangeHook(newName);
			}
		}

        protected virtual void DisplayDialogBoxWithOKResponse(DialogType dialogType, string title, string message)
        {
            // Virtual so the dialog can be replaced in subclasses.
            new Dialog<Answer>(dialogType, title, message, Answer.OK);
        }

        /// <summary>
        /// Attempts to change the HiQnetAddress. 
        /// </summary>
        /// <param name="value">The machine or user entered new address</param>
        protected void TryReaddressDeviceAddress(string value)
        {
            // A permission or mode failure shows an information dialog rather than failing
            // silently.
            if (!IsDeviceAddressEditable)
            {
                DisplayDialogBoxWithOKResponse(DialogType.Information, TeltaNexStrings.APP_NAME, "You do not have rights to change the Device ID.");
                return;
            }

            // The converter gives (current address, requested address) from the displayed and
            // entered text; a requested address of 0 means the entry was rejected and leads to the
            // range warning.
            Tuple<ushort, ushort> addresses = HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange(HiQNetAddress, value);
            // make sure there aren't multiple THIS DeviceViewModel's in one Edit/Machine event since they're controlled off of the same _model DeviceModel
            if (addresses.Item2 > 0)
            {
                _singleAddresser.ReaddressHiQnet(addresses.Item1, addresses.Item2);
            }
            else if (!_alreadySettingAddress)
            {
                _alreadySettingAddress = true;
                DisplayDialogBoxWithOKResponse(DialogType.Warning, "Addressing Error", "Address out of range");
                _alreadySettingAddress = false;
            }
        }

        /// <summary>
        /// Attempts to change the Name. 
        /// </summary>
        /// <param name="value">The machine or user entered new Name</param>
        protected void TryUpdateName(string value)
        {
            if (!IsNameEditable)
            {
                DisplayDialogBoxWithOKResponse(DialogType.Information, TeltaNexStrings.APP_NAME, "You do not have rights to change the Device Name.");
                return;
            }
            base.Name = value;
        }

        private bool CheckDevicePermissions(eNmPermissions permission)
        {
            // Non-addressable devices (address 0) always pass; others need general device access
            // and the device-specific permission.
            if (Address <= 0)
            {
                return true;
            }
            return IsDeviceAccessEnabled && AccessControlProvider.Manager.IsAllowedDeviceFunction(Address, permission);
        }

		protected virtual bool BlockConflictingDrag(DragEventArgs e)
        {
            string actualFormat;
            // Returns true when it has settled a discovered-device drag, so callers stop; false
            // means the drag is of some other kind.
            if (e.Data.DoesIObjectDataImplementInterface("Foundation.Interfaces.IDiscoveredCollectionModel", "VenueExp", out actualFormat))
            {
                if (!IsMatchDevicesMode)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return true;
                }
                // A container drag is allowed (Move) only if at least one positional pair survives
                // the settings and lock filter, the same list HandleDrop will match.
                var collectionModel = e.Data.GetData(actualFormat) as IDiscoveredCollectionModel;
                var matchables = DoDeviceTypesMatch(collectionModel);
                if (matchables != null)
                {
                    foreach (var matchable in new List<Tuple<IDiscoveredDeviceModel, IVenueDevice>>(matchables))
                    {
						if (!ConfigurationSettingsMatch(matchable.Item1, matchable.Item2) || IsLocked(matchable.Item1))
                        {
                            // since the value to check has changed, foreach enumerator would throw exception
                            matchables.Remove(matchable);
                        }
                    }
                    if (matchables.Count != 0)
                    {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                        return true;
                    }
                }
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return true;
            }
            if (e.Data.DoesIObjectDataImplementInterface("Foundation.Interfaces.IDiscoveredDeviceModel", "VenueExp", out actualFormat))
            {
                // Outside match mode a single-device drag is claimed without changing Effects.
                if (!IsMatchDevicesMode)
                    return true;   
                var deviceModel = e.Data.GetData(actualFormat) as IDiscoveredDeviceModel;
                // match the device inside the container to the device drag over
                if (!IsDropMatchable(deviceModel))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return true;
                }
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return true;
            }
            return false;
        }
		
        private bool IsLocked(IDiscoveredDeviceModel device)
        {
            return _nodeAggregator.IsDeviceLocked(device.Address);
        }

        public bool IsDropMatchable(IDiscoveredDeviceModel deviceModel)
        {
            // Single-device match requires an equivalent class, this device still unmatched,
            // agreeing creation settings and an unlocked discovered device.
            return 
				_prodInfo.IsEquivalentClassName(deviceModel.ClassName, ClassName) 
				&& !(IsMatched ?? false)
				&& ConfigurationSettingsMatch(deviceModel, _model)
				&& !IsLocked(deviceModel);
        }

		// Compares the creation settings of the discovered device with those of the venue device.
		private bool ConfigurationSettingsMatch(IDiscoveredDeviceModel discovered, IVenueItem device)
		{
			var require = discovered as IDiscoveredDeviceWithCreationSettings;
			var creationDevice = device as INeedInitialConfiguration;
			// Neither side needing creation settings matches; only one side having them fails;
			// both having them defers to SettingsAreTheSame.
			if (require == null)
			{
				return creationDevice == null;
			}
			if (creationDevice == null)
			{
				return false;
			}
			return creationDevice.SettingsAreTheSame(require.MakeDeviceCreationSettings());
		}

		private List<Tuple<IDiscoveredDeviceModel, IVenueDevice>> DoDeviceTypesMatch(IDiscoveredCollectionModel collectionModel)
        {
            // Container matching works only when this device sits in a collection view model;
            // otherwise null, which callers treat as no match.
            var container = _container as ICollectionViewModel;
            if (container == null)
            {
                return null;
            }
            var venueDiscoverableDevices = new List<IVenueDevice>();
			// Add all devices, including monitors.
			foreach (var node in container.Model.AllVenueDevices)
            {
                venueDiscoverableDevices.Add(node);
            }
            venueDiscoverableDevices.Sort(new SortByPos());

            var discoverableDevices = new List<IDiscoveredDeviceModel>();
            foreach (var devModel in collectionModel.Container.Children)
            {
                if (devModel.Model is IDiscoveredDeviceModel)
                {
                    discoverableDevices.Add(devModel.Model as IDiscoveredDeviceModel);
                }
            }
            discoverableDevices.Sort(new SortByPos());
            // if two devices have the same Node position, the match should fail
            var set = new Dictionary<ushort, IDiscoveredDeviceModel>();
            foreach (var dev in discoverableDevices)
            {
                ushort position = dev.VenueData.GriddedNodePosition != 0
                                      ? dev.VenueData.GriddedNodePosition
                                      : dev.VenueData.ContainerPositionAttribute;
                if (set.ContainsKey(position))
                {
                    return null;
                }
                set.Add(position, dev);
            }
            int discoverableIndex = 0, venueIndex = 0;
            var rtn = new List<Tuple<IDiscoveredDeviceModel, IVenueDevice>>();
            // Walks both sorted lists together: each discovered device is paired with the next
            // venue device of equivalent class, and venue devices that don't fit are skipped.
            // Discovered [A, B] against venue [A, C, B] gives (A,A),(B,B); against venue [B, A], A
            // skips B, pairs with A, and B then runs past the end, so null.
            while (discoverableIndex < discoverableDevices.Count)
            {
                if (venueIndex >= venueDiscoverableDevices.Count) // more discoverable devices than venue devices
                    return null;

                if (_prodInfo.IsEquivalentClassName(discoverableDevices[discoverableIndex].ClassName, venueDiscoverableDevices[venueIndex].ClassName))
                {
                    rtn.Add(new Tuple<IDiscoveredDeviceModel, IVenueDevice>(discoverableDevices[discoverableIndex],venueDiscoverableDevices[venueIndex]));
                    ++discoverableIndex;
                }
                ++venueIndex;
            }
            return rtn;
        }

		protected virtual bool PromptToReassignNodeAddress(string message)
		{
			var dialog = new Dialog<Answer>(DialogType.Question, "Match Device ID Conflict", message, Answer.Yes, Answer.No);
			// Only an explicit Yes allows the aggregator to reassign the conflicting Device ID.
			return dialog.GivenResponse == Answer.Yes;
		}

        #region IHandle Members

        public override void Handle(ISessionChangedMessage message)
        {
            // A new session may change the user's rights, so both editability flags are re-read.
            NotifyOfPropertyChange(() => IsDeviceAddressEditable);
            NotifyOfPropertyChange(() => IsNameEditable);
        }

		/// <summary>
		/// Tell HiQnet address and name can change, depending on the Machine mode.
		/// </summary>
		/// <param name="message"></param>
        public override void Handle(IModeChangedMessage message)
        {
            base.Handle(message);
            // The base handles the mode change first; address editability also depends on OFFLINE
            // mode.
            NotifyOfPropertyChange(() => IsDeviceAddressEditable);
        }

        public void Handle(ApplicationPreferencesEvent message)
        {
            // Preferences can change how the Device ID text is formatted, so it is re-read.
            NotifyOfPropertyChange(() => HiQNetAddress);
        }

        #endregion IHandle Members

        #region IDeviceViewModel Members

        // explicit interface implementation is the only way we can have models return concrete types with the same name (such as DeviceViewModel) while the base returns IInsertableSurfaceItemViewModel
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }

        #endregion IDeviceViewModel Members

        #region Nested Helper Classes

        /// <summary>
        /// Orders discovered devices by position and venue devices by location, so
        /// DoDeviceTypesMatch can pair them in order.
        /// </summary>
        private class SortByPos : IComparer<IDiscoveredDeviceModel>, IComparer<IVenueDevice>
        {
            public int Compare(IDiscoveredDeviceModel x, IDiscoveredDeviceModel y)
            {
                // Gridded positions are used only when both devices have one; otherwise container
                // positions decide. The ushort values widen to int, so positions 3 and 5 give -2
                // with no wrap-around.
                if (x.VenueData.GriddedNodePosition > 0 && y.VenueData.GriddedNodePosition > 0)
                {
                    return x.VenueData.GriddedNodePosition - y.VenueData.GriddedNodePosition;
                }
                else
                {
                    return x.VenueData.ContainerPositionAttribute - y.VenueData.ContainerPositionAttribute;
                }
            }

            public int Compare(IVenueDevice x, IVenueDevice y)
            {
                // Devices are ordered by X first, and by Y when X is equal.
                int xCompare = x.LocationHint.X.CompareTo(y.LocationHint.X);
                return xCompare != 0 ? xCompare : x.LocationHint.Y.CompareTo(y.LocationHint.Y);
            }
        }

        #endregion Nested Helper Classes
    } // end class DeviceViewModel
} // end namespace Venue.ViewModels
