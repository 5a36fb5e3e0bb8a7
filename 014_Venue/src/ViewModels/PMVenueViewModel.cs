/*
 * Runs the venue design surface as a view model over venue objects, built on the generic Surface
 * base. The constructor stores a large set of injected services and registers this instance with
 * the ribbon composer, the workflow state machine, the layer conductor and the venue item
 * mediator. Bandpass visibility and the speaker and rack circuit indications are stored in the
 * speaker tuning view model and re-announced here through change notifications. Items reach the
 * surface through stream loading, which wraps them in mementos and records undo entries, or
 * through direct adds; node move events either reposition or remove the matching item. Closing the
 * surface unsubscribes node event handlers and removes every element before base deactivation
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using Caliburn.Micro;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Extensions;
using Infragistics.Windows.DockManager;
using NetworkSynchronization;
using PMComponents;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using TELTANEX.VALRIBEX.Storage;
using Foundation.Interfaces;
using Utilities.ViewModels;
using Utilities.Canvases;
using Utilities;
using AccessControl;

namespace Venue.ViewModels
{
    [UseView("Controls.Views.SurfaceView", true)]
    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, IReapOnlyOnApplicationClose, Foundation.Interfaces.Venue.IVenueViewModelUndo
    {
        #region constants

        /// <summary>
        /// The Vtx_s25 speaker name.
        /// </summary>
        private const string VTX_S25_SPEAKER = "VTX_S25";

        /// <summary>
        /// Vtx_v20 Speaker name
        /// </summary>
        private const string VTX_V20_SPEAKER = "VTX_V20";

        /// <summary>
        /// Vtx_f18s Speaker name
        /// </summary>
        private const string VTX_F18S_SPEAKER = "VTX_F18S";

        /// <summary>
        /// Vt4886 Speaker name
        /// </summary>
        private const string VT4886_SPEAKER = "VT4886";

        /// <summary>
        /// Starting scale for the surface, set in the constructor and restored by RevertToDefault;
        /// it lies inside the zoom bounds of 0.05 to 0.5 set in the constructor.
        /// </summary>
        protected const double DefaultVenueScale = 0.3;

        #endregion

        #region Dependancy injections

        protected readonly IDeleteContainer _deleteContainer;
        protected readonly IVenueModel _model;
        protected readonly IRibbonComposer _composer;
        protected readonly INodeEvents _ncmEvents;
        protected readonly ProductInfoCollection _prodInfo;
        protected readonly INodeAggregator _nodeAggregator;
        protected readonly IHaveSpeakerAndAmplifierCount _speakerAndAmpCounter;
        private readonly IProductFactory _productFactory;
        protected readonly IVenueElementKeyFactory _keyFactory;
        protected readonly IVenueFile _venueFile;
        protected readonly IPMApplicationMenuViewModel _applicationVM;
        protected readonly ILayerConductor _layerConductor;
        protected readonly IWindowRemote _remote;
        protected readonly IActiveDocumentTracker _activeDocumentTracker;
        protected readonly IDiscoveryManager _dm;
        protected readonly IProducts _productExplorer;
        protected readonly INetworkInitializer _netInitializer;
        protected readonly ISupportOptions _prefContainer;
        protected readonly IWpfDeviceScreenManager _deviceScreenManager;
        protected readonly IPMNodeCollectionFactory _collectionFactory;
        protected readonly ISetSpeakerTuningsViewModel _setSpeakerTunings;
        protected readonly IAssociateAmpsUtility _associateAmpsUtility;
        protected readonly IDPDAEductionDialog _dpdaEducationDialog;

        protected readonly INetworkSynchronizationMediator _syncMediator;
        protected readonly IPMNetworkSyncEvents _pmNetworkSyncEvents;
        protected readonly IPMGoOnlineVerification _pmGoOnlineVerification;

        /// <summary>
        /// Not readonly, unlike the other injected services, but assigned only in the constructor
        /// here.
        /// </summary>
        private IAddContainerViewModel _addContainerVM;

        #endregion

        #region Member fields
        //For drop actions
        private Point _droppedPoint;
        /// <summary>
        /// Keyboard and mouse modifier state paired with _droppedPoint for the drop handling.
        /// </summary>
        private DragDropKeyStates _dragMousekeyState;

        private IPMVenueItemMediator _pmVenueMed;

        private bool _isAutoMatchPressed;

        private readonly IAddressRacksViewModel _addressRackViewModel;
        private IGenericViewModelFactory _applicationOptionsDlgFactory;
        protected bool _isShowingContainerIds;
        /// <summary>
        /// Public property with a private setter, set once in the constructor from an
        /// IPMVenueViewModelFactory argument.
        /// </summary>
        public IVenueViewModelFactory _vmFactory { get; private set; }
        /// <summary>
        /// Casts the stored factory back to the narrower interface; the cast is explicit, so a
        /// value of another type would throw InvalidCastException rather than yield null.
        /// </summary>
        public IPMVenueViewModelFactory _pmvmFactory
        {
            get
            {
                return (IPMVenueViewModelFactory)_vmFactory;
            }
        }

        private bool _isCopiedOrCutAfterAppStart;
        private bool _isCopiedOrCutFromSameSurface = true;
        /// <summary>
        /// Holds subscribers by WeakReference, so the list does not keep them alive for garbage
        /// collection; it starts empty in the constructor.
        /// </summary>
        private readonly List<WeakReference> _matchedDeviceCountSubscribers;

        private IEnumerable<IVenueObject> _selectedItems;

        private readonly ISpeakerTuningMediator _speakerTuningMediator;

        private DispatcherTimer _startNetworking;
        private bool _isVenueFileLoaded;
        /// <summary>
        /// Static, so these panels are shared by every PMVenueViewModel instance rather than owned
        /// by one.
        /// </summary>
        private static EQTuningPanelViewModel _eqTuningPanel;
        private static GroupArrayTaperingViewModel _groupArrayTaperingPanel;
        #endregion

        public PMVenueViewModel(IVenueModel model, IWindowGovernor windowGovernor, IEventAggregator events,
            IClipboardWrapper clipboard, IPMVenueViewModelFactory vmFactory, ILayerConductor layerConductor, 
            ISurfaceFactory surfaceFactory, IRibbonComposer composer, IStateMachine stateMachine, IGridInfo grid,
            INodeEvents ncmEvents, INodeAggregator nodeAggregator, IProductFactory productFactory, ProductInfoCollection prodInfo,
            IVenueElementKeyFactory keyFactory, IVenueFile venueFile, IPMApplicationMenuViewModel applicationVM,
            ICommonRemoteFactory commonRemoteFactory, IActiveDocumentTracker activeDocumentTracker,
            IDiscoveryManager dm, IProducts productExplorer, INetworkInitializer netInitializer, ISupportOptions
            prefContainer, IPreferences prefs, IWpfDeviceScreenManager deviceScreenManager,
            INodeCollectionFactory collectionFactory, IViewModelUndoStore undoStore, IRoomCombineNavigationViewModel roomCombineNavigationViewModel,
            IDeleteContainer deleteContainer, ISetSpeakerTuningsViewModel setSpeakertunings,
            IAssociateAmpsUtility associateAmplifyUtility, IDPDAEductionDialog dpdaEducationDialog,
            INetworkSynchronizationMediator syncMediator, IPMNetworkSyncEvents pmNetworkSyncEvents,
            ISpeakerTuningMediator speakerTuningMediator, IPMVenueItemMediator pmVenueMediator, IPMGoOnlineVerification pmGoOnlineVerification,
            IAddressRacksViewModel addressRackViewModel, IGenericViewModelFactory applicationOptionsDlgFactory,
            IHaveSpeakerAndAmplifierCount speakerAndAmpCounter, IAddContainerViewModel addContainerVM
            )
            : base(windowGovernor, surfaceFactory, events, clipboard, grid, stateMachine, prefs, undoStore, roomCombineNavigationViewModel)
        {
            // Confirms the listed dependencies under the constructor's name before any of them is
            // stored.
            GuardClause.Confirm("PMVenueViewModel constructor", model, vmFactory, composer, 
                ncmEvents, prodInfo, nodeAggregator, productFactory, keyFactory, venueFile, applicationVM,
                activeDocumentTracker, dm, deleteContainer, setSpeakertunings, associateAmplifyUtility,
                dpdaEducationDialog, speakerTuningMediator, pmVenueMediator, syncMediator, pmNetworkSyncEvents, pmGoOnlineVerification,
                addressRackViewModel, applicationOptionsDlgFactory, speakerAndAmpCounter, addContainerVM);
            _addressRackViewModel = addressRackViewModel;
            _model = model;
            _vmFactory = vmFactory;
            _composer = composer;
            _ncmEvents = ncmEvents;
            _prodInfo = prodInfo;
            _nodeAggregator = nodeAggregator;
            _speakerAndAmpCounter = speakerAndAmpCounter;
            _productFactory = productFactory;
            _keyFactory = keyFactory;
            _venueFile = venueFile;
            _applicationVM = applicationVM;
            _activeDocumentTracker = activeDocumentTracker;
            _dm = dm;
            _productExplorer = productExplorer;
            _netInitializer = netInitializer;
            _prefContainer = prefContainer;
            _deviceScreenManager = deviceScreenManager;
            // Uses an as-cast, so _collectionFactory is null when the injected factory does not
            // also implement IPMNodeCollectionFactory.
            _collectionFactory = collectionFactory as IPMNodeCollectionFactory;
            _deleteContainer = deleteContainer;
            _setSpeakerTunings = setSpeakertunings;
            _associateAmpsUtility = associateAmplifyUtility;
            _dpdaEducationDialog = dpdaEducationDialog;
            _speakerTuningMediator = speakerTuningMediator;
            _syncMediator = syncMediator;
            _pmNetworkSyncEvents = pmNetworkSyncEvents;
            _pmGoOnlineVerification = pmGoOnlineVerification;
            _addContainerVM = addContainerVM;


            // Zoom bounds: the minimum starts at the default of 0.05, the override zoom starts at
            // that minimum, and the maximum is 0.5.
            _defaultMinimumZoom = 0.05;
            _minimumZoom = _defaultMinimumZoom;
            _overrideZoom = _minimumZoom;
            _maximumZoom = 0.5;

            DisplayName = "Venue";

            Scale = DefaultVenueScale;
            composer.Add(this);

            // Registers for twelve workflow states, covering pre-show file loading, offline
            // design, online control modes, file loading and network upload, so the state machine
            // can reach this view model when those states change.
            _stateMachine.Subscribe(this, PMRootWorkflow.RootPreShow);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.PreShowLoadingFile);
            _stateMachine.Subscribe(this, PMRootModeFunctions.OfflineDesign);
            _stateMachine.Subscribe(this, PMOfflineDesign.Idle);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.PreShowLoadedFile);
            _stateMachine.Subscribe(this, PMOnlineControl.Listen);
            _stateMachine.Subscribe(this, PMOnlineControl.Mute);
            _stateMachine.Subscribe(this, PMOnlineControl.Online);
            _stateMachine.Subscribe(this, PMOnlineControl.Pending);
            _stateMachine.Subscribe(this, PMOnlineControl.Syncing);
            _stateMachine.Subscribe(this, PMMainWorkflow.LoadingFile);
            _stateMachine.Subscribe(this, PMRootDelayType.NetUpload);

            // The remote resolves to this instance through the lambda and is created with
            // WaysToDisappear.NEVER.
            _remote = commonRemoteFactory.CreateRemote(() =>  { return this; }, WaysToDisappear.NEVER);
            _matchedDeviceCountSubscribers = new List<WeakReference>();

            _layerConductor = layerConductor;
            // Ties the layer conductor to this view model, then makes the root node collection its
            // active layer.
            _layerConductor.ActivateWith(this);


            // As-cast: if the aggregator's root is not an ILayer, null is passed to ActivateItem.
            var root = _nodeAggregator.Root as ILayer;

            //This DI object is actually own by the venueMemento.  This is here to ensure the layerConductor is the one in 
            //charge of order.
            _layerConductor.ActivateItem(root);

            // The mediator receives this instance during construction, after every dependency
            // except the options dialog factory has been stored.
            _pmVenueMed = pmVenueMediator;
            _pmVenueMed.InitializeMediator(this);
            _applicationOptionsDlgFactory = applicationOptionsDlgFactory;
        }

        /// <summary>
        /// Bandpasses start visible; SetCircuitIndication can force this back to true but never
        /// sets it false.
        /// </summary>
        private bool _showBandpasses = true;
        private bool _previouslyInBandpassMode = true;
        public bool ShowBandpasses
        {
            get
            {
                return _showBandpasses;
            }

            set
            {
                _showBandpasses = value;
                NotifyOfPropertyChange(() => ShowBandpasses);
            }
        }

        /// <summary>
        /// The work group is always a single backslash.
        /// </summary>
        public string WorkGroup {get{return "\\";}}

        #region Overrides

        public override bool CanDelete
        {
            get
            {
                // Deletion is blocked outright while idle in offline design, while a pre-show file
                // is loaded, or while either workflow is saving a file.
                if (_stateMachine.IsInMode(PMOfflineDesign.Idle) || _stateMachine.IsInMode(PMPreShowWorkflow.PreShowLoadedFile) ||
                    _stateMachine.IsInMode(PMPreShowWorkflow.PreShowSavingFile) || _stateMachine.IsInMode(PMMainWorkflow.SavingFile))
                {
                    return false;
                }

                //Don't delete device in container when container is selected
                foreach (var item in Items)
                {
                    // If any container on the surface has a selected child, deletion is allowed
                    // without consulting the base; for example, one selected amplifier inside an
                    // unselected rack makes CanDelete true.
                    var container = item as IContainerViewModel;
                    if (container != null)
                    {
                        foreach (var child in container.Children)
                        {
                            var selectables = child as ISelectable;
                            if (selectables != null && selectables.IsSelected)
                                return true;
                        }
                    }
                }

                return base.CanDelete;
            }
        }

        /// <summary>
        /// A grid rectangle size of zero is reported for this surface.
        /// </summary>
        public override double GridRectSize { get { return 0; } }

        #endregion

        public void Handle(VenueDisplayOptionsMessage message)
        {
            // Only container-name and device-name changes are handled; any other option value
            // leaves the surface unchanged.
            switch (message.OptionChanged)
            {
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.CONTAINER_NAMES:
                    IsShowingContainerNames = message.IsShowingContainerNames;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.DEVICE_NAMES:
                    IsShowingDeviceNames = message.IsShowingDeviceNames;
                    break;
            }
        }

        public void Handle(CustomCircuitChangedEvent e)
        {
            // A circuit change can alter whether amplifiers can be added or the system can go
            // online, so both guard properties are re-announced for the ribbon.
            NotifyOfPropertyChange(() => CanOpenAddAmplifiers);
            NotifyOfPropertyChange(() => CanGoOnline);
        }

        #region ISurface Methods

        /// <summary>
        /// Only resizable models are accepted; a new list is built on each read.
        /// </summary>
        protected override IList<Type> AcceptedModelTypes { get { return new List<Type>() { typeof(IResizableModel) }; } }

        /// <summary>
        /// Restores the surface step by step: scale back to 0.3, root layer reactivated, window
        /// shown, the shared undo caretaker reverted, bandpass and circuit display reset, and
        /// finally the ribbon buttons refreshed so they reflect the reset state.
        /// </summary>
        public void RevertToDefault()
        {
            Scale = DefaultVenueScale;
            var root = _nodeAggregator.Root as ILayer;

            //This DI object is actually own by the venueMemento.  This is here to ensure the layerConductor is the one in 
            //charge of order.
            _layerConductor.ActivateItem(root);
            _windowGovernor.Show(this, null, null);

            // Caretaker.Instance is the same shared undo store that AddElementFromStream records
            // into.
            Caretaker.Instance.RevertToDefault();
            ResetBandpassAndCircuitType();

            NotifyRibbonButtons();
        }

        public DocumentOrderOptions DockOrder { get { return DocumentOrderOptions.Second; } }

        public IVenueElementKey AssociatedElementKey
        {
            get
            {
                return null;
            }
        }

        public bool ReplacesViewsOfSameOrder { get { return true; } }

        public IWindowRemote Remote { get { return _remote; } }

        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                // Places the surface in the document pane of the dock manager.
                return new DockManagerSettings(true, PaneLocation.Document, true, false, false, false, false, false);
            }
        }

        #endregion

        #region PMVenueViewModel Methods

        public CircuitIndications RackCircuitTypeShown
        {
            get
            {
                // The value is stored in the speaker tuning view model; this property only
                // forwards it and raises a notification.
                return _setSpeakerTunings.RackCircuitTypeShown;
            }

            set
            {
                // Equal values return early, so no notification is raised when nothing changes.
                if (_setSpeakerTunings.RackCircuitTypeShown == value)
                    return;
                _setSpeakerTunings.RackCircuitTypeShown = value;
                NotifyOfPropertyChange(() => RackCircuitTypeShown);
            }
        }

        public CircuitIndications SpeakerCircuitTypeShown
        {
            get
            {
                return _setSpeakerTunings.SpeakerCircuitTypeShown;
            }

            set
            {
                if (_setSpeakerTunings.SpeakerCircuitTypeShown == value)
                    return;
                _setSpeakerTunings.SpeakerCircuitTypeShown = value;
                NotifyOfPropertyChange(() => SpeakerCircuitTypeShown);
            }
        }

        /// <summary>
        /// Speaker indication is applied before rack indication; each setter skips unchanged
        /// values, so only properties that actually change raise notifications.
        /// </summary>
        public void SetCircuitIndication(CircuitIndications speakerIndication, CircuitIndications rackIndication, bool forceVisible = false)
        {
            if (forceVisible)
                ShowBandpasses = true;
            SpeakerCircuitTypeShown = speakerIndication;
            RackCircuitTypeShown = rackIndication;
        }

        #endregion

        #region Surface methods

        /// <summary>
        /// Intentionally empty: no surface object is created from the given object here.
        /// </summary>
        protected override void CreateSurfaceObject(object t)
        {
        }

        protected override void OnDeactivate(bool close)
        {
            // Handlers are detached and elements removed only on a real close; a plain
            // deactivation keeps both for reactivation.
            if (close)
            {
                _ncmEvents.ElementMoved -= ElementMoved;
                _ncmEvents.IsMatchedChanged -= _ncmEvents_IsMatchedChanged;

                RemoveAllElements();
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Rebuilds a surface item from a loaded model by capturing it in a memento, turning that
        /// into a view model and adding it at the origin.
        /// </summary>
        public void AddElementFromStream(IVenueItem model)
        {
            // The model is expected to be non-null; the type checks below test device first, so a
            // model that is both a device and a collection becomes a NodeMemento.
            TelnetLog.Assert(model != null);
            var device = model as IVenueDevice;
            var collection = model as INodeCollection;

            IMemento memento = null;
            try
            {
                // Set for the whole operation and cleared in finally, so it is reset even on the
                // early return for an unrecognized model or on an exception.
                Caretaker.Instance.IsAutoCompositing = true;
                if (device != null)
                    memento = new NodeMemento(device);
                else if (collection != null)
                    memento = new CollectionMemento(collection);
                if (memento == null)
                {
                    return;
                }
                // The memento captures the model's state before it is converted into a view model.
                memento.SetState(model);

                // The memento is passed through an as-cast to ISerializable, so MakeViewModel
                // receives null if the memento does not implement it.
                IVenueObject deviceViewModel = MakeViewModel(memento as System.Runtime.Serialization.ISerializable);
                List<IVenueElementKey> controlKeyList = new List<IVenueElementKey>() { deviceViewModel.Key };
                // Only device view models get an undo entry; a collection is added without one.
                if (deviceViewModel is IDeviceViewModel)
                    Caretaker.Instance.Add(new UndoAddDeviceViewModels(this, controlKeyList));
                // New Point() places the item at (0, 0).
                Add(deviceViewModel, new Point());
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Adds at the origin without recording an undo entry.
        /// </summary>
        public void AddControlToSurface(IVenueObject vm)
        {
            Add(vm, new Point());
        }

        private void ElementMoved(IVenueItem item, IVenueElementKey source, IVenueElementKey destination, System.Drawing.Point location)
        {
            // SingleOrDefault throws if more than one surface item shares the moved item's key.
            var deviceViewModel = Items.SingleOrDefault(vm => vm.Key.Equals(item.Key));
            if (deviceViewModel != null)
            {
                // The lookup uses the destination key even though the variable is named
                // sourceItem.
                var sourceItem = _model.Find(destination);

                // A move into a different, non-layer parent such as a container removes the item
                // from the surface; a move within the same parent or onto a layer only updates its
                // position, e.g. location (120, 40) becomes Point(120, 40).
                if (!Equals(source, destination) && !(sourceItem is ILayer))
                {
                    Items.Remove(deviceViewModel);
                }
                else
                {
                    ((IMovable)deviceViewModel).Location = new Point(location.X, location.Y);
                }
            }

            // Deselection runs whether or not a matching item was found, as long as a canvas
            // exists.
            if (_canvas != null)
                _canvas.DeselectItemByKey(item.Key);
        }

        public override IVenueObject Find(IVenueElementKey key)
        {
            // Searches the surface items first and falls back to the root only when nothing is
            // found there.
            var item = FindItem(key, Items);
            if (item != null)
                return item;
            return FindAtRoot(key);
        }

        public override ISurfaceObject Find<TK>(TK key)
        {
            var key1 = key as IVenueElementKey;
            // Keys that are not IVenueElementKey return null instead of throwing.
            return key1 != null ? Find(key1) : null;
        }

        public IDeviceViewModel FindDevice(IVenueElementKey key)
        {
            // Searches surface items only, not the root, and returns null when the match is not a
            // device view model.
            return FindItem(key, Items) as IDeviceViewModel;
        }

        #endregion

        public IVenueModel Model { get { return _model; } }

        /// <summary>
        /// Reference comparison: true only when the tracker's active document is this exact
        /// instance.
        /// </summary>
        public bool IsMainActiveDocument { get { return _activeDocumentTracker.ActiveDocument == this; } }


        #region implement IReapOnlyOnApplicationClose

        /// <summary>
        /// The layer key comes from the NodeCollectionManager singleton's root collection, not from
        /// the aggregator root activated in the constructor.
        /// </summary>
        protected override IVenueElementKey LayerKey {get{ return NodeCollectionManager.Instance.RootNodeCollection.Key;} }
        #endregion
    }
}
