/*
 * Drives the venue drawing surface: the constructor stores the services it is handed, and later
 * calls use them to load a venue, start networking, set the surface's working mode and rebuild or
 * paste venue objects. When the view loads, startup work is queued on the WPF dispatcher in two
 * steps. The first step loads either an autosaved backup or the startup file. The second publishes
 * a Loaded event, may open the application options dialog, and then starts the network. The
 * overrides further down turn view models into mementos and back, resolve the items of the active
 * layer, and paste devices and containers onto the surface.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.AccessControl;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Foundation.Interfaces.VELROVEL;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Threading;
using Utilities;
using Utilities.ViewModels;
using EventLog;
using Storage;
using System.Windows.Controls.Primitives;
using System.Net.Sockets;

namespace Venue.ViewModels
{
    [global::Foundation.Extensions.UseView("Controls.Views.SurfaceView")]
    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel
    {
        #region Private Fields

        protected readonly IVenueModel _model;
        protected readonly IRibbonComposer _composer;
        protected readonly INodeEvents _ncmEvents;
        protected readonly ProductInfoCollection _prodInfo;
        protected readonly INodeAggregator _nodeAggregator;
        protected readonly IProductFactory _productFactory;
        protected readonly IVenueElementKeyFactory _keyFactory;
        protected readonly IVenueFile _venueFile;
        protected readonly IApplicationMenuViewModel _applicationVM;
        protected readonly IImportExport _importExport;
        private List<IDeviceViewModel> _selectedDevices = new List<IDeviceViewModel>();
        protected readonly ILayerConductor _layerConductor;
        protected readonly IWindowRemote _remote;
        protected readonly IActiveDocumentTracker _activeDocumentTracker;
        protected readonly IDiscoveryManager _dm;
        protected readonly IProducts _productExplorer;
        protected readonly INetworkInitializer _netInitializer;
        protected readonly IDeviceFileHandler _deviceFileHandler;
        protected readonly IAutoSave _autoSave;
        protected readonly ISupportOptions _prefContainer;
        protected readonly IWpfDeviceScreenManager _deviceScreenManager;
        protected readonly IRoomCombineExplorerMediator _roomCombineExplorerMediator;
        protected readonly IPartitionRemovalService _partitionRemovalService;
        protected readonly IPartitionHelper _partitionHelper;
        private readonly IRoomViewModelTracker _roomViewModelTracker;

        private ContextMenu _rightClickDragContextMenu;
        private Point _droppedPoint;
        private DragDropKeyStates _dragMousekeyState;
        private IGenericViewModelFactory _applicationOptionsDlgFactory;
        private IAccessControlManager _accessControl;

        private const string CANNOT_PASTE_INTERFACE = "ICannotBePastedOnNewSurface";

        /// <summary>
        /// Assigned to Scale in the constructor; it lies between the zoom limits set there (0.05 to
        /// 0.5).
        /// </summary>
        protected const double DEFAULT_VENUE_SCALE = 0.3;
        protected bool _isShowingContainerIds;
        /// <summary>
        /// Guards CheckAndLoadVenueFile so a venue is loaded at most once; LoadAutosavedFile sets
        /// it before doing anything else.
        /// </summary>
        private bool _isVenueFileLoaded;
        private bool _isCopiedOrCutAfterAppStart;
        private bool _isCopiedOrCutFromSameSurface = true;

        private const int MAX_COLLECTION_SIZE = 24;
        /// <summary>
        /// Weak references let subscribers be collected even though this list still refers to them.
        /// </summary>
        private List<System.WeakReference> _matchedDeviceCountSubscribers;
        private const double SCREEN_WIDTH_WRAP = 10000;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Set once in the constructor; MakeViewModel uses it to build view models for collection
        /// models.
        /// </summary>
        public IVenueViewModelFactory _vmFactory { get; private set; }

        /// <summary>
        /// These three settings objects have private getters, so they are supplied from outside
        /// after construction. They must be set before the startup load runs, because
        /// CanLoadAutosave, CheckAndLoadVenueFile and LoadAutosavedFile read them without a null
        /// check.
        /// </summary>
        public IGeneralSettingsPreferences GeneralSettingsPreferences { private get; set; }
        public IApplicationCrashData ApplicationCrashData { private get; set; }
        public IAutoSaveSettings AutoSaveSettings { private get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Stores every dependency, sets the zoom range, registers with the ribbon composer and
        /// subscribes to the state machine for the Venue workflow.
        /// </summary>
        public VenueViewModel
        (
            IVenueModel model,
            IWindowGovernor windowGovernor,
            IEventAggregator events,
            IClipboardWrapper clipboard,
            IVenueViewModelFactory vmFactory,
            ILayerConductor layerConductor,
            ISurfaceFactory surfaceFactory,
            IRibbonComposer composer,
            IStateMachine stateMachine,
            IGridInfo grid,
            INodeEvents ncmEvents,
            INodeAggregator nodeAggregator,
            IProductFactory productFactory,
            ProductInfoCollection prodInfo,
            IVenueElementKeyFactory keyFactory,
            IVenueFile venueFile,
            IApplicationMenuViewModel applicationVM,
            IImportExport importExport,
            ICommonRemoteFactory commonRemoteFactory,
            IActiveDocumentTracker activeDocumentTracker,
            IDeviceFileHandler deviceFileHandler,
            IDiscoveryManager dm,
            IProducts productExplorer,
            INetworkInitializer netInitializer,
            IPreferences prefs,
            IAutoSave autoSave,
            ISupportOptions prefContainer,
            IWpfDeviceScreenManager deviceScreenManager,
            IRoomCombineExplorerMediator roomCombineExplorerMediator,
            IViewModelUndoStore undoStore,
            IPartitionRemovalService partitionRemovalService,
            IPartitionHelper partitionHelper,
            IRoomCombineNavigationViewModel roomCombineNavigationViewModel,
            IRoomViewModelTracker roomViewModelTracker,
            IGenericViewModelFactory applicationOptionsDlgFactory,
            IAccessControlManager accessControl
        ) : base(windowGovernor, surfaceFactory, events, clipboard, grid, stateMachine, prefs, undoStore, roomCombineNavigationViewModel)
        {
            _model = model;
            _vmFactory = vmFactory;
            _layerConductor = layerConductor;
            _composer = composer;
            _ncmEvents = ncmEvents;
            _prodInfo = prodInfo;
            _nodeAggregator = nodeAggregator;
            _productFactory = productFactory;
            _keyFactory = keyFactory;
            _venueFile = venueFile;
            _applicationVM = applicationVM;
            _importExport = importExport;
            _activeDocumentTracker = activeDocumentTracker;
            _dm = dm;
            _productExplorer = productExplorer;
            _netInitializer = netInitializer;
            _deviceFileHandler = deviceFileHandler;
            _autoSave = autoSave;
            _prefContainer = prefContainer;
            _deviceScreenManager = deviceScreenManager;
            _roomCombineExplorerMediator = roomCombineExplorerMediator;
            _partitionRemovalService = partitionRemovalService;
            _partitionHelper = partitionHelper;
            _roomViewModelTracker = roomViewModelTracker;
            _applicationOptionsDlgFactory = applicationOptionsDlgFactory;
            _accessControl = accessControl;

            // Gives the partition removal service a back-reference to this surface.
            _partitionRemovalService.VenueViewModel = this;

            // Set minimum and maximum zoom levels.

            _defaultMinimumZoom = 0.05;
            // The override zoom starts at the minimum of 0.05, and the maximum is capped at 0.5.
            _minimumZoom = _defaultMinimumZoom;
            _overrideZoom = _minimumZoom;
            _maximumZoom = 0.5;

            DisplayName = "Venue";

            Scale = DEFAULT_VENUE_SCALE;
            composer.Add(this);
            _stateMachine.Subscribe(this, MainWorkflow.Venue);

            // The remote receives a lambda rather than the instance itself, so it obtains the
            // surface when it needs it.
            _remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.NONE);
            _matchedDeviceCountSubscribers = new List<System.WeakReference>();
        }


        #endregion Constructors

        #region Methods

        /// <summary>
        /// Replaces the property category registry and subscribes to ElementMoved; OnDeactivate
        /// removes that handler when the surface closes.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            TeltaNexApplication.IPropertyCategoryRegistry = new PropertyCategoryRegistry();
            _ncmEvents.ElementMoved += ElementMoved;
            _isCopiedOrCutAfterAppStart = false;

            string venueFileArg;
            GetFileFromCmdArgs(out venueFileArg);
            

            // Without a WPF application object, for example when hosted outside WPF, no startup
            // load or networking is scheduled.
            if (Application.Current != null)
            {
                _events.Publish(new SystemEvents(SystemAction.Loading));
                // BeginInvoke queues the startup work so it runs after view loading returns, not
                // inside it.
                Application.Current.Dispatcher.BeginInvoke(new Action(TryLoadStartupFileAndNetworking), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Skips the venue load while VenueActiveItemChanged actions are suspended, but still
        /// queues networking as a separate dispatcher item after the load.
        /// </summary>
        private void TryLoadStartupFileAndNetworking()
        {
            if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.VenueActiveItemChanged))
            {
                CheckAndLoadVenueFile();
            }
                
            Application.Current.Dispatcher.BeginInvoke(new Action(AppStartNetworking), DispatcherPriority.Normal);
        }

        private void CheckAndLoadVenueFile()
        {
            if (_isVenueFileLoaded)
                return;

            // Ribbon state changes and the dirty-warning dialog stay suspended for the whole load;
            // disposing the SuspendAction at the end of the block lifts the suspension.
            using (new SuspendAction(SuspendAction.SuspendActionType.RibbonStateChanged | SuspendAction.SuspendActionType.MakeDirtyWarningDialog))
            {
                if (CanLoadAutosave)
                    LoadAutosavedFile();
                else
                    LoadStartupFile();

                // When the closed flag is set, the autosave was bypassed above; resetting the flag
                // and saving preferences lets the next start consider the autosave again.
                if (ApplicationCrashData.IsApplicationClosed)
                {
                    ApplicationCrashData.IsApplicationClosed = false;
                    _prefContainer.SavePreferences();
                }
            }
        }

        /// <summary>
        /// True only when autosave is enabled, the closed flag is false, and the command line names
        /// no recognised file type. For example, with autosave on, the flag false and no argument,
        /// GetFileFromCmdArgs returns Unknown, so the result is true.
        /// </summary>
        private bool CanLoadAutosave
        {
            get
            {
                var fileToLoadFromCommandPrompt = string.Empty;
                var fileType = GetFileFromCmdArgs(out fileToLoadFromCommandPrompt);
                var configFileArgIsSpecified = fileType != LoadFileType.Unknown;

                return AutoSaveSettings.EnableAutoSave && !ApplicationCrashData.IsApplicationClosed && !configFileArgIsSpecified;
            }
        }

        private void LoadAutosavedFile()
        {
            // Marked loaded first, so the flag holds even when the backup path is empty and New()
            // runs instead.
            _isVenueFileLoaded = true;
            var venueFile = _autoSave.GetAndUpdateFileToLoadFromBackup();
            if (!string.IsNullOrWhiteSpace(venueFile))
            {
                // Saved here because LoadVenueFile overwrites LastOpenedVenueFile with the backup
                // path; it is written back further down.
                string lastOpenedVenueFile = GeneralSettingsPreferences.LastOpenedVenueFile;
                LoadVenueFile(venueFile);
                // When the shell title is blank after the load, the rename, the message and the
                // dirty flag below are all skipped.
                if (string.IsNullOrWhiteSpace(_applicationVM.ShellInstance.DisplayName))
                {
                    return;
                }

                _applicationVM.ShellInstance.DisplayName = "Autosaved Venue.audioarchitect";
                // Clears the current file name so the backup path is not kept as the open venue's
                // file.
                _autoSave.CurrentlyLoadedVenueFileName = string.Empty;
                GeneralSettingsPreferences.LastOpenedVenueFile = lastOpenedVenueFile;
                _prefContainer.SavePreferences();
                new Dialog<Answer>(DialogType.Message, Answer.OK, TeltaNexStrings.APP_NAME, "Audio Architect has loaded the autosaved Venue." + Environment.NewLine + "Kindly save the Venue first in order to avoid data loss", Answer.OK);
                // Marks the venue dirty by hand, which matches the message's request to save it.
                Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.NotSet);
            }
            else
            {
                // An empty or whitespace backup path means no backup exists, so a new venue is
                // started.
                _applicationVM.New();
            }
        }

        /// <summary>
        /// On success it sets the shell title to the app name and path, records the path as both
        /// the last opened and the currently loaded file, and saves preferences. A missing file, or
        /// a Load call that returns false, both fall through to New().
        /// </summary>
        private void LoadVenueFile(string venueFile)
        {
            if (File.Exists(venueFile))
            {
                if(_venueFile.Load(venueFile))
                {
                    _applicationVM.ShellInstance.DisplayName = string.Format("{0} - {1}", TeltaNexStrings.APP_NAME, venueFile);
                    GeneralSettingsPreferences.LastOpenedVenueFile = _autoSave.CurrentlyLoadedVenueFileName = venueFile;
                    _prefContainer.SavePreferences();
                    return;
                }
            }

            _applicationVM.New();
        }

        /// <summary>
        /// Loaded is published before the options dialog and the network start, so subscribers see
        /// it first.
        /// </summary>
        private void AppStartNetworking()
        {
            _events.Publish(new SystemEvents(SystemAction.Loaded));

            // The options dialog is offered only on a non-server instance, when the user may use
            // the network menu and no specific adapter is configured. Networking starts in every
            // case.
            if ( !ApplicationState.IsServer && UserHasNetworkAccess() )
            {
                if( IsNICListEmpty() || IsAllAdaptersSpecified())
                {
                    var applicationOptionsDialog = _applicationOptionsDlgFactory.CreateViewModel<IApplicationMenuViewModel>();
                    applicationOptionsDialog.ShowApplicationOptionsDialog();
                }
            }

            StartNetworking();
        }

        private bool IsAllAdaptersSpecified()
        {
            // Only the first EthernetInfo entry is checked; "All Adapters" there counts as not
            // specifying a single adapter.
            return _prefContainer.Prefs.EthernetInfo.Count > 0 && _prefContainer.Prefs.EthernetInfo[0].Contains("All Adapters");
        }
        private bool IsNICListEmpty()
        {
            return _prefContainer.Prefs.EthernetInfo.Count == 0;
        }

        private bool UserHasNetworkAccess()
        {
            // A null session accessor is treated as full access.
            return _accessControl.CurrentSessionAccessor == null || _accessControl.CurrentSessionAccessor.IsAllowedGuiFunction(GuiFunctionIndexes.NetworkMenu);
        }

        private void StartNetworking()
        {
            // Failures are reported and logged but not rethrown, so startup carries on without
            // networking.
            try
            {
                _netInitializer.StartNetwork();
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TeltaNexLog.Log(0, logType.Log, logCategory.System, logPriority.Normal, DateTime.Now, "StartNetwork", ex.ToString());
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // A deactivation that does not close keeps the handlers and elements in place.
            if (close)
            {
                _ncmEvents.ElementMoved -= ElementMoved;

                // Mark all view models as removed, freeing up all event handlers.
                RemoveAllElements();
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// A performance manager always uses the auxiliary main display. Otherwise Building mode is
        /// chosen only when a building exists and the active layer is not a room collection; every
        /// other case is Normal.
        /// </summary>
        protected override void OnActivate() 
        {
            if (ApplicationState.IsPerformanceManager)
            {
                _stateMachine.ChangeMode(AuxiliaryDisplay.Main);
            }
            else
            {
                if (_nodeAggregator.DoesAnyVenueBuildingExist)
                {
                    if (_layerConductor.ActiveItem is IRoomCollectionModel)
                    {
                        _stateMachine.ChangeMode(VenueModes.Normal);
                    }
                    else
                    {
                        _stateMachine.ChangeMode(VenueModes.Building);
                    }
                }
                else
                {
                    _stateMachine.ChangeMode(VenueModes.Normal);
                }
            }

            base.OnActivate();
        }

        #endregion Methods


        #region Model <-> ViewModel Construction/Destruction






        /// <summary>
        /// The order of the checks decides the memento type. A device is tested first. A collection
        /// then maps to a floor memento for a room collection, a room memento for a room, or a
        /// plain collection memento otherwise. A building comes next, and anything else goes to the
        /// base class.
        /// </summary>
        protected override ISerializable GetModel(IVenueObject viewModel)
        {
            var deviceViewModel = viewModel as IDeviceViewModel;
            var collectionViewModel = viewModel as ICollectionViewModel;
            var buildingVmodel = viewModel as IBuildingViewModel;

            if (deviceViewModel != null)
            {
                return new NodeMemento(deviceViewModel.Model, null, null);
            }
            else if (collectionViewModel != null)
            {
                if (collectionViewModel is IRoomCollectionViewModel)
                {
                    return new FloorMemento(collectionViewModel.Model);
                }
                else if (collectionViewModel is IRoomViewModel)
                {
                    return new RoomMemento(collectionViewModel.Model);
                }

                return new CollectionMemento(collectionViewModel.Model);
            }
            else if (buildingVmodel != null)
            {
                // The building's model is cast to INodeCollection; a model of any other type
                // throws InvalidCastException.
                return new BuildingMemento((INodeCollection)buildingVmodel.Model);
            }
            else
            {
                return base.GetModel(viewModel);
            }
        }

        protected override IVenueObject MakeViewModel(ISerializable m)
        {
            var nodeMemento = m as INodeMemento;
            var collectionMemento = m as ICollectionMemento;

            if (nodeMemento != null)
            {
                // The device is built by an undo command run through the Caretaker, so creating it
                // is recorded for undo.
                var command = new UndoMakeDeviceFromMemento(this, nodeMemento);
                Caretaker.Instance.ExecuteAdd(command);
                var viewModel = command.VenueObjectViewModel;
                //The venue object must be removed, or else VenueViewModel::remove(IVenueObject) will be called when doing an Undo of a Paste command.
                command.VenueObjectViewModel = null;
                return viewModel;
            }
            else if (collectionMemento != null)
            {
                ((INeedContext<IVenueModel>)collectionMemento).Initialize(_model);
                INodeCollection model = (INodeCollection)collectionMemento.GetState();

                // The stored location hint becomes the placement point passed on to the
                // active-layer move and the undo action.
                Point location = new Point(model.LocationHint.X, model.LocationHint.Y);

                MoveToActiveLayerAndAddUndo(model, location);

                IVenueObject viewModel = _vmFactory.Create(model, this);

                // Children are created after the parent's view model, so they can be attached
                // beneath it.
                MakeChildViewModels(collectionMemento, model);
                return viewModel;
            }
            else
            {
                return base.MakeViewModel(m);
            }
        }

        #endregion Model <-> ViewModel Construction/Destruction


        /// <summary>
        /// With an active layer, only view models whose keys match that layer's items are returned;
        /// with none, every surface item is.
        /// </summary>
        protected override IEnumerable<IVenueObject> GetActiveLayerItems()
        {
            var activeLayer = _layerConductor.ActiveItem;
            if (activeLayer != null)
            {
                return GetViewModelForModels(activeLayer.Items);
            }

            return Items;
        }

        /// <summary>
        /// Results follow the order of the models; models without a view model are dropped. Each
        /// model scans Items linearly, so the cost grows with models times items.
        /// </summary>
        private IEnumerable<IVenueObject> GetViewModelForModels(IEnumerable<IVenueItem> models)
        {
            List<IVenueObject> viewModels = new List<IVenueObject>();
            foreach (var model in models)
            {
                //Get the VenueObject ViewModel
                var viewModel = Items.FirstOrDefault(x => x.Key.Equals(model.Key));
                if (viewModel != null)
                {
                    viewModels.Add(viewModel);
                }

            }
            return viewModels;
        }


        /// <summary>
        /// The location defaults to (0,0). The model is moved only when a layer is active, but the
        /// undo action is always created.
        /// </summary>
        private void MoveToActiveLayerAndAddUndo(INodeCollection model, Point location = new Point())
        {
            if (_layerConductor.ActiveItem != null)
            {
                var destination = _layerConductor.ActiveItem.Key;
                MoveToContainer(model, destination, location);
            }

            CreateUndoActionForModel(model, location);
        }

        /// <summary>
        /// Recurses through MakeViewModel for each child memento. Only children of a layer are
        /// added to the surface here; other children get view models but are not added in this
        /// method.
        /// </summary>
        protected virtual void MakeChildViewModels(ICollectionMemento memento, INodeCollection model)
        {
            foreach (var child in memento)
            {
                var vm = MakeViewModel(child);

                if (model is ILayer)
                {
                    // This will add the item to the Layer's WpfVenueObjectCollection.
                    base.Add(vm, new Point());
                }
            }
        }

        /// <summary>
        /// Devices are pasted first, then containers are added, and the base paste result is merged
        /// last. The HashSet drops any view model that is returned twice.
        /// </summary>
        protected override HashSet<IVenueObject> PasteViewModels(HashSet<IVenueObject> viewModels, ICollection<ISerializable> modelsWithoutViewModels)
        {
            var devices = viewModels.OfType<IDeviceViewModel>().ToList();

            var hashsetToReturn = PasteDevices(devices);

            foreach (var room in viewModels.OfType<IHaveVenueObjectChildren>())
            {
                //Room, floor cannot be pasted on a new Surface
                //Will have control over container type
                Foundation.TelnetLog.Assert(room is IRoomViewModel || room is IBuildingViewModel || TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(room.ContainerType));

                base.Add(room);
                hashsetToReturn.Add(room);
            }

            // The base class handles the remaining view models and the models that have no view
            // model.
            hashsetToReturn.UnionWith(base.PasteViewModels(viewModels, modelsWithoutViewModels));
            return hashsetToReturn;
        }

    }


}
