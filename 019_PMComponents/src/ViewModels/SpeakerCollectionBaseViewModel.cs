/*
 * Presents a gridded speaker array as a view model. It mirrors the array model's columns as Stacks
 * of cell view models, and sends most queries and circuit edits on to the circuitable grid model.
 * It also works out frame sizes, rack offsets, bus routing, mute state and glow effects for the
 * view. The constructor subscribes to node events, to eight state-machine modes and to the event
 * aggregator, so mode changes, display options, renames and amplify events end in property-change
 * notifications. Custom circuiting scans a column for connection rows, asks the grouping toolbox
 * to confirm, changes the model, syncs aliased arrays and refreshes the affected cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using Foundation.Interfaces.PMComponents;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using PMComponents.Views;
using Storage.Interfaces;
using Utilities;
using Utilities.ViewModels;
using Application=Utilities.TeltaNexApplication;
using Point = System.Drawing.Point;

namespace PMComponents.ViewModels
{
    //----------------------------------------------------------------
    public class SpeakerCollectionBaseViewModel : ContainerPanelViewModel, 
        ISpeakerCollectionBaseViewModel, ILACSpeaker

    {
        //----------------------------------------------------------------
        private readonly IAssociateAmpsUtility _associateAmpsUtility;
        /// <summary>
        /// Holds the node events source so that Dispose can detach the ElementAdded handler
        /// attached in the constructor.
        /// </summary>
        private readonly INodeEvents _nodeEvents;
        /// <summary>
        /// Used by GetAliasedViewModels to map each aliased array model back to the view model that
        /// displays it.
        /// </summary>
        private readonly VenueViewPresenter _presenter;
        /// <summary>
        /// Builds the array configuration dialog view model that ConfigureArray shows.
        /// </summary>
        private readonly IArrayConfigViewModelFactory _arrayConfigVMFactory;

        /// <summary>
        /// Taken from the service locator rather than the constructor. It confirms each custom
        /// circuit edit before the model changes, and revalidates user groups after
        /// UpdateCellCircuiting.
        /// </summary>
        private readonly IGroupingToolboxViewModel _groupingToolboxViewModel;
        /// <summary>
        /// Set by the first Dispose. It stops the cells from being disposed twice and makes
        /// QueuedRefresh skip refreshes that arrive after disposal.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Static, so one glow instance is shared by every array. A ShadowDepth of zero centres the
        /// shadow under the element and the 40 blur spreads it into a red halo;
        /// AmplificationErrorEffect returns it.
        /// </summary>
        static readonly DropShadowEffect RedGlowEffect = new DropShadowEffect(){BlurRadius=40.0,Color=Color.FromRgb((byte)248, (byte)98, (byte)98),ShadowDepth=0};
        //----------------------------------------------------------------
        [Browsable(false)]
        private IVenueDisplayOptions ParentDisplayOptions 
        {
            [DebuggerStepThrough]
            get
            {
                // Null when the parent does not implement IVenueDisplayOptions, and the IsShowing
                // getters below read through it without a check.
                return _parent as IVenueDisplayOptions;
            }
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Parent surface
        /// </summary>
        /// 
        /// <value>The parent surface</value>
        public IPMVenueViewModel Surface
        {
            [DebuggerStepThrough]
            get
            {
                // Null when the parent is not a venue view model. OnAmplifyCommand and
                // ConfigureArray call UnselectAll on it, and PopulateCells hands it to each new
                // SpeakerStackViewModel.
                return _parent as IPMVenueViewModel;
            }

        }
        //----------------------------------------------------------------
        /// <summary>
        /// State machine
        /// </summary>
        /// 
        /// <value>The machine</value>
        public IStateMachine StateMachine => _stateMachine;
        //----------------------------------------------------------------
        /// <summary>
        /// Lowest level active state
        /// </summary>
        /// 
        /// <value>The state</value>
        public Enum LeafState
        {
            // Searches the mode tree under PMRootWorkflow.PreShow for its deepest active mode, so
            // the value follows each mode switch.
            get { return _stateMachine.LowestActiveModeInTree(PMRootWorkflow.PreShow); }
        }
        //----------------------------------------------------------------
        /// <summary>
        /// URI to image source (XML attribute)
        /// </summary>
        ///
        /// <value>The path</value>
        public string Path { get; set; }
        //----------------------------------------------------------------
        /// <summary>
        /// Gets or sets the gridded model.
        /// </summary>
        /// <value>The gridded model.</value>
        IGriddedNodeCollection GriddedModel
        {
            // A plain as-cast, so it is null unless Model implements IGriddedNodeCollection, which
            // the constructor asserts; StackCount and TryGetItemPosition read through it.
            get { return Model as IGriddedNodeCollection; }
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Speakers in Stack arrangement
        /// </summary>
        /// 
        /// <value>The stacks</value>
        [Browsable(false)]
        public BindableCollection<SpeakerStackViewModel> Stacks { get; set; }
        //-------------------------------------------------------------------
        protected override bool IsMatchDevicesMode 
        { 
            // Asks the state machine directly for PMOnlineControl.MatchDevices; MuteVisibility
            // collapses in that same mode.
            [DebuggerStepThrough]
            get { return _stateMachine.IsInMode(PMOnlineControl.MatchDevices); }
        }
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        /// <summary>
        /// Master delay of the array
        /// </summary>
        /// 
        /// <value>The master delay</value>
        public MasterDelayViewModel MasterDelay { get; set; }
        //----------------------------------------------------------------
        /// <summary>
        /// Channel delays of the array
        /// </summary>
        /// 
        /// <value>The fine delays</value>
        public List<MasterDelayViewModel> FineDelays { get; set; }
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        public SpeakerCollectionBaseViewModel(INodeCollection model, VenueViewPresenter presenter,
                                          ISurface parent, IVenueModel venueModel, IPMVenueViewModelFactory viewModelFactory,
                                          IEventAggregator events,
                                          IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine,
                                          IWpfDeviceScreenManager wpfDeviceScreenManager,
                                          INetworkSynchronizationVmFactory stateMachineViewModelFactory,
                                          IMasterPanelGalleryViewModel masterPanelGalleryViewModel, IWindowGovernor windowGovernor,
                                          IDeviceCount numericPad, IContainerPanelFactory containerPanelFactory,
                                          INodeAggregator ncm, INodeEvents nodeEvents, ProductInfoCollection prodInfo,
                                          IDiscoveryManager dm, IAssociateAmpsUtility associateAmpsUtility, IArrayConfigViewModelFactory arrayConfigVMFactory)
            : base(model, parent, venueModel, viewModelFactory, events, ioCardDialogFactory,
                           stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory, masterPanelGalleryViewModel,
                           windowGovernor,numericPad,containerPanelFactory, ncm, prodInfo, dm)
        {
            // Every dependency except model goes to the guard. The model is checked instead by the
            // three type assertions below, because the cast-based properties rely on it.
            GuardClause.Confirm(nameof(SpeakerCollectionBaseViewModel),
                presenter, parent, venueModel, viewModelFactory, events, ioCardDialogFactory,
                           stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory, masterPanelGalleryViewModel,
                           windowGovernor, numericPad, containerPanelFactory, ncm, nodeEvents, prodInfo, dm, associateAmpsUtility, arrayConfigVMFactory);

           _presenter = presenter;
            // The model must be gridded, circuit-capable and a CircuitableGriddedNodeCollection.
            // GriddedModel, CircuitModel and CircuitGridModel are as-casts that would otherwise
            // give null.
            TelnetLog.Assert(model is IGriddedNodeCollection);
            TelnetLog.Assert(model is IPMCircuitModel);
            TelnetLog.Assert(model is CircuitableGriddedNodeCollection);

            _nodeEvents = nodeEvents;
            // Attached here and detached in Dispose. Each added element re-evaluates
            // IsConfigurable and may queue a view refresh.
            _nodeEvents.ElementAdded+=nodeEvents_ElementAdded;


            // Starts empty until PopulateCells builds one stack per model column. Until then the
            // frame column widths fall back to 3, and the Max-based sizes need at least one stack.
            Stacks = new BindableCollection<SpeakerStackViewModel>();

            _stateMachine.Subscribe(this, PMPreShowWorkflow.PreShow);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.RuntimeDevices);
            _stateMachine.Subscribe(this, PMDeviceMode.BandpassControl);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Inventory);
            _stateMachine.Subscribe(this, PMOnlineControl.OutputControl);
            _stateMachine.Subscribe(this, PMRootModeFunctions.Multiselected);
            _stateMachine.Subscribe(this, PMModeFunctions.Muting);
            _stateMachine.Subscribe(this, PMMainWorkflow.Configuring);

            // Raised once at construction so that bindings read the initial bandpass and
            // orientation mode flags; later changes are raised in Handle(IModeChangedMessage).
            NotifyOfPropertyChange(() => ShowBandpasses);
            NotifyOfPropertyChange(() => ShowOrientation);

            // Registers with the event aggregator so that published messages can reach the Handle
            // methods for display options, renames and amplification.
            _events.Subscribe(this);

            _associateAmpsUtility = associateAmpsUtility;
            _arrayConfigVMFactory = arrayConfigVMFactory;

            _groupingToolboxViewModel = ServiceLocator.Instance.GetService<IGroupingToolboxViewModel>();
            // Starts unmuted. Instance_MutingChanged and OnMuteCommand later change the State of
            // this same object rather than replacing it.
            MuteState = new MuteState(MuteStates.UnMuted);
        }
        //----------------------------------------------------------------
        public override void Dispose()
        {
            // The flag makes the unsubscribe and the cell disposal run only once. The handler
            // removal and base.Dispose below run on every call.
            if (!_disposed)
            {
                _stateMachine.Unsubscribe(this, PMPreShowWorkflow.PreShow);
                _stateMachine.Unsubscribe(this, PMPreShowWorkflow.RuntimeDevices);
            
                // Dispose of all contained controls
                foreach (var devVM in ContainedDeviceVMs.Where(devModel=>devModel!=null).Cast<IDeviceViewModel>())
                {
                    // ContainedDeviceVMs rebuilds its list from Stacks on each read. Null models
                    // are filtered out above, and each remaining model must implement
                    // IDeviceViewModel for the Cast to succeed.
                    devVM.Dispose();
                }

                _disposed = true;
            }

            if (_nodeEvents.IsNotNull()) _nodeEvents.ElementAdded -= nodeEvents_ElementAdded;

            base.Dispose();
        }
        //----------------------------------------------------------------
        [Browsable(false)]
        public bool IsShowingDeviceNames
        {
            // Reads straight from the parent's display options; this view model keeps no copy of
            // the flag.
            [DebuggerStepThrough]
            get { return ParentDisplayOptions.IsShowingDeviceNames; }

            // The assigned value is discarded. The setter only raises a notification so that
            // bindings re-read the getter, which is why Handle assigns these properties.
            set { NotifyOfPropertyChange(() => IsShowingDeviceNames); }
        }
        //----------------------------------------------------------------
        [Browsable(false)]
        public bool IsShowingHiQnetAddresses
        {
            // Same read-through pattern as IsShowingDeviceNames, with the value held by the
            // parent.
            [DebuggerStepThrough]
            get { return ParentDisplayOptions.IsShowingHiQnetAddresses; }

            // Notification only; the value comes back from the parent on the next read.
            set { NotifyOfPropertyChange(() => IsShowingHiQnetAddresses); }
        }
        //----------------------------------------------------------------
        [Browsable(false)]
        public bool IsShowingIPAddresses
        {
            // Read from the parent's options like the other IsShowing flags.
            [DebuggerStepThrough]
            get { return ParentDisplayOptions.IsShowingIPAddresses; }

            // The value is ignored; assigning it simply makes the bindings refresh.
            set { NotifyOfPropertyChange(() => IsShowingIPAddresses); }
        }
        //----------------------------------------------------------------
        [Browsable(false)]
        public bool IsShowingContainerNames
        {
            // Parent-backed flag; the value is not stored here.
            [DebuggerStepThrough]
            get { return ParentDisplayOptions.IsShowingContainerNames; }

            // Raises the notification without storing the value.
            set { NotifyOfPropertyChange(() => IsShowingContainerNames); }
        }
        //----------------------------------------------------------------
        [Browsable(false)]
        public bool IsShowingContainerIDs
        {
            // Parent-backed flag, read through ParentDisplayOptions.
            [DebuggerStepThrough]
            get { return ParentDisplayOptions.IsShowingContainerIDs; }

            // Raises the notification only; Handle assigns it when the container ID option
            // changes.
            set { NotifyOfPropertyChange(() => IsShowingContainerIDs); }
        }
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        public void Handle(VenueDisplayOptionsMessage message)
        {
            // Only the option named in the message gets its notification. The flag in the message
            // goes to a setter that ignores it, so the shown value always comes from the parent's
            // options.
            switch (message.OptionChanged)
            {
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.ShowContainerIDs:
                    IsShowingContainerIDs = message.IsShowingContainerIDs;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.ShowContainerNames:
                    IsShowingContainerNames = message.IsShowingContainerNames;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.ShowDeviceNames:
                    IsShowingDeviceNames = message.IsShowingDeviceNames;

                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.ShowHiQnetAddresses:
                    IsShowingHiQnetAddresses = message.IsShowingHiQnetAddresses;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.ShowIPAddresses:
                    IsShowingIPAddresses = message.IsShowingIPAddresses;
                    break;
            }

            // Raised for every message, whatever option changed, because NameLabelVisibility and
            // ShowDeviceNames read application preferences rather than the parent.
            NotifyOfPropertyChange(() => NameLabelVisibility);
            NotifyOfPropertyChange(() => ShowDeviceNames);
        }
        //----------------------------------------------------------------
        public override void Handle(IModeChangedMessage message)
        {
            // Base handling runs first so that the state machine and the base flags are current
            // when the notifications below are evaluated.
            base.Handle(message);
            
            // The cell circuit refresh is deferred through IdleMethodManager rather than run
            // inside the message handler. The queued lambda reads the circuits as they are when it
            // finally runs.
            IdleMethodManager.Queue(()=> UpdateCellCircuiting());
            
            NotifyOfPropertyChange(() => StateMachine);
            // These two are notified by string name, so renaming ShowConfigureArray or
            // ShowAmplifyArray also needs these strings changed.
            NotifyOfPropertyChange("ShowConfigureArray");
            NotifyOfPropertyChange("ShowAmplifyArray");
            NotifyOfPropertyChange("CircuitMode");
            NotifyOfPropertyChange(()=>MuteVisibility);
            NotifyOfPropertyChange(()=>MutingImage);
            NotifyOfPropertyChange(()=>ShowBandpasses);
            NotifyOfPropertyChange(()=>ShowOrientation);
            NotifyOfPropertyChange(()=>IsConfigurable);
            // AmplificationErrorEffect is computed, and its summary points to this handler, so it
            // is raised again on every mode change.
            NotifyOfPropertyChange(()=>AmplificationErrorEffect);
        }

        private void nodeEvents_ElementAdded(IVenueItem item)
        {
            // IsConfigurable is raised before the location check, so it updates even when the
            // refresh below is skipped.
            NotifyOfPropertyChange(()=>IsConfigurable);
            // The hard cast requires the model to implement ISimpleVenueItem; its LocationHint
            // decides whether a refresh is queued.
            Point pnt = ((ISimpleVenueItem) _model).LocationHint;

            // A LocationHint with Y equal to 0 ends the handler here. Both the queued view refresh
            // and the AmplificationErrorEffect notification are skipped.
            if (pnt.Y == 0)
            {
                return;
            }

            // The refresh is queued against the view as a dispatcher object and runs later through
            // QueuedRefresh. With no view, or a view that is not a DispatcherObject, nothing is
            // queued.
            if (GetView(null) is DispatcherObject v)
            {
                QueuedDelegateInvoker.Instance.QueueDelegate(QueuedRefresh, v, null);
            }

            NotifyOfPropertyChange(() => AmplificationErrorEffect);
        }

        protected override void OnViewLoaded(object view)
        {
            // The base attaches the view first. The canvas is then refreshed at once and the glow
            // re-evaluated, so a newly loaded view starts from the current state.
            base.OnViewLoaded(view);
            RefreshView();
            NotifyOfPropertyChange(()=>AmplificationErrorEffect);
        }

        public void QueuedRefresh(object data)
        {
            // A refresh queued before Dispose can still arrive afterwards; the flag stops it from
            // touching a disposed view model.
            if (!_disposed)
            {
                RefreshView();
            }
        }


        public void RefreshView()
        {
            // Only views that expose IHaveControlCanvas are refreshed; any other view, or no view,
            // makes this a no-op.
            if (GetView(null) is IHaveControlCanvas canvas)
            {
                canvas.RefreshView();
            }
        }


        /// <summary>
        /// Rebuilt on every read. It holds one entry per cell across all stacks, column by column,
        /// with each cell's Model cast to IVenueObject. Cells with null models give null entries,
        /// which Dispose filters out.
        /// </summary>
        public List<IVenueObject> ContainedDeviceVMs =>
            Stacks.SelectMany(column => column.Items,
                (column, cell) => (IVenueObject)cell.Model)
                  .ToList();

        //----------------------------------------------------------------
        public void UpdateCircuiting()
        {
            // Hands this view model's Model to a static helper; nothing here refreshes the cells
            // afterwards.
            PMContainerPanelViewModelEx.UpdateCircuiting(Model);
        }
        //-------------------------------------------------------------------
        public IPMCircuitModel CircuitModel
        {
            [DebuggerStepThrough]
            get { return  Model as IPMCircuitModel; }
        }
        //-------------------------------------------------------------------
        public void PreviewMouseLeftButtonDown()
        {
        }
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        protected void _model_ItemMoved(int previousStack, int previousSlot, int newStack, int newSlot)
        {
            // Swaps the Locations of two cells in the same stack. Example: moving stack 0 slot 1
            // to slot 3 finds the cells at slots 3 and 1. The first gets Location (0,1) and the
            // second (0,3); X is the stack and Y is the slot.
            var elementMoved1 = Stacks[newStack].Items.FirstOrDefault(x => x.Slot == newSlot);
            var elementMoved2 = Stacks[previousStack].Items.FirstOrDefault(x => x.Slot == previousSlot);
            // Moves across stacks, or moves where either slot has no cell, change nothing. Both
            // stack indices are still looked up above, so both must be valid.
            if (elementMoved1 != null && elementMoved2 != null && previousStack == newStack)
            {
                elementMoved1.Location = new Point(previousStack, previousSlot);
                elementMoved2.Location = new Point(newStack, newSlot);
            }
        }
        //-------------------------------------------------------------------
        protected virtual void _model_ColumnResized(int index, int rows)
        {
            SpeakerStackViewModel column = null;
            // The column is matched by its Index property, not its position in Stacks; a resize
            // for an unknown index is ignored.
            if (TryFindColumn(index, ref column))
            {
                // rows is narrowed to ushort, so it must lie between 0 and 65535 to keep its
                // value.
                column.NumRows = (ushort) rows;
            }
        }
        //-------------------------------------------------------------------
        protected bool TryFindColumn(int index, ref SpeakerStackViewModel column)
        {
            // Takes the first stack whose Index matches. When none matches, column is left
            // untouched, so callers start it at a known value, as _model_ColumnResized does with
            // null.
            var result = Stacks.FirstOrDefault(x => x.Index == index);
            if (result != null)
            {
                column = result;
                return true;
            }
            
            return false;
        }
        ///-------------------------------------------------------------------
        public CircuitableGriddedNodeCollection CircuitGridModel => Model as CircuitableGriddedNodeCollection;
        //-------------------------------------------------------------------    
        /// <summary>
        /// Gets or sets the controls of the this control
        /// </summary>
        /// <value>
        /// The controls.
        /// </value>
        public CircuitContainer Controls { get; set; }
        //---------------------------------------------------------
        public bool IsRotated
        {
            // Read and written straight through to the model; no change notification is raised
            // here.
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsRotatated; }
            set { CircuitGridModel.IsRotatated = value; }
        }
        //---------------------------------------------------------
        public bool IsSideBySide
        {
            // Pass-through to the model without a notification.
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsSideBySide; }
            set { CircuitGridModel.IsSideBySide = value; }
        }
        //-------------------------------------------------------------------
        public bool IsMonitor
        {
            // Pass-through to the model; the setter raises nothing.
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsMonitor; }
            set { CircuitGridModel.IsMonitor = value; }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [PropertyOrder(200)]
        [Description("ID of speaker array")]
        [DisallowsMultiSelectionEditing]
        public ushort ID
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.ID; }

            // Writes the model first, then asks the application's property grid to re-read ID so
            // that the grid shows the stored value.
            set
            {
                CircuitGridModel.ID = value;
                TeltaNexApplication.PropertyGrid.RefreshProperty(this, "ID");
            }
        }
        //-------------------------------------------------------------------
        [Browsable(false)]
        public int DeviceCount
        {
            // Counts the model's items, not the cells in Stacks; IsConfigurable depends on it.
            [DebuggerStepThrough]
            get { return Model.Count; }
        }
        //-------------------------------------------------------------------
        public IConfigByLAC GetLacColumnHelper(int column)
        {
            // Returns the model's per-column helper; HasPoweredSpeakers calls it for each column
            // index.
            return CircuitGridModel.GetLacColumnHelper(column);
        }
        //-------------------------------------------------------------------
        public bool IsUsingArrayFrame
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsUsingArrayFrame; }
        }
        //-------------------------------------------------------------------
        [Browsable(false)]
        public SpeakerTuningData TuningData
        {
            // Passes straight through to the model in both directions.
            [DebuggerStepThrough]
            get { return CircuitGridModel.TuningData; }
            set { CircuitGridModel.TuningData = value; }
        }
        //----------------------------------------------------------------
        public MuteState MuteState { get; set; }
        //----------------------------------------------------------------
        public string MutingImage
        {
            get
            {
                // Mixed is checked before Muted. Any other state, including UnMuted, falls through
                // to the unmuted icon path.
                if (MuteState.State == MuteStates.Mixed)
                {
                    return @"..\..\Resources\ToolboxIcons\Mixed 32.png";
                }

                if (MuteState.State == MuteStates.Muted)
                {
                    return @"..\..\Resources\ToolboxIcons\Muted 32.png";
                }
                
                return @"..\..\Resources\ToolboxIcons\Unmuted 32.png";
            }
        }
        //-------------------------------------------------------------------
        public Size SuggestedRackRegion => CircuitGridModel.SuggestedRackRegion;
        //-------------------------------------------------------------------
        public Cardioid Cardioid
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.Cardioid; }
        }
        //-------------------------------------------------------------------
        public bool IsCircuitRearFiring(int circuitId)
        {
            // The circuit id is passed to the model unchanged.
            return CircuitGridModel.IsCircuitRearFiring(circuitId);
        }
        //-------------------------------------------------------------------
        public bool HasRearFiringSpeakers
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.HasRearFiringSpeakers; }
        }
        //-------------------------------------------------------------------
        public int SpeakerCount(SpeakerModel target)
        {
            return CircuitGridModel.SpeakerCount(target);
        }
        //-------------------------------------------------------------------
        public int SpeakerCountXLT()
        {
            return CircuitGridModel.SpeakerCountXLT();
        }
        //-------------------------------------------------------------------
        public int SpeakerCountBlur(bool topBoxes)
        {
            return CircuitGridModel.SpeakerCountBlur(topBoxes);
        }
        //-------------------------------------------------------------------
        public bool HasAssociatedBandpass
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.HasAssociatedBandpass; }
        }
        //-------------------------------------------------------------------
        public bool HasUnassociatedBandpass
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.HasUnassociatedBandpass; }
        }
        //-------------------------------------------------------------------
        public RelayCommand MutingCommand { get; protected set; }
        /// <summary>
        /// Four online and pre-show modes force Collapsed first. Otherwise the button shows only
        /// when at least one circuit has an associated bandpass and Muting mode is active. For
        /// example, in Muting mode with every bandpass unassociated it stays Collapsed.
        /// </summary>
        public Visibility MuteVisibility =>
            _stateMachine.IsInMode(PMOnlineControl.OutputControl) ||
            _stateMachine.IsInMode(PMOnlineControl.Devices) ||
            _stateMachine.IsInMode(PMOnlineControl.MatchDevices) ||
            _stateMachine.IsInMode(PMPreShowWorkflow.PreShow)
                ? Visibility.Collapsed
                : CircuitGridModel.GetCircuits().Any(
                      circuit => circuit.Bandpasses.Any(bp => bp.IsAssociated))
                  && _stateMachine.IsInMode(PMModeFunctions.Muting)
                      ? Visibility.Visible
                      : Visibility.Collapsed;

        //-------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the associated rack orientation.
        /// </summary>
        /// <value>The associated rack orientation.</value>
        public HouseOrientation AssociatedRackOrientation
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.AssociatedRackOrientation; }

            set
            {
                // Writes the model without a notification. CircuitBusNeeded and
                // CustomCircuitBusNeeded branch on this value when the array is a distributed
                // fill.
                CircuitGridModel.AssociatedRackOrientation = value;
               
            }
        }
        ///-------------------------------------------------------------------
        public bool IsDF => CircuitGridModel.IsDistributedFill;

        //-------------------------------------------------------------------
        public override Size FrameSize
        {
            // A fixed frame allowance of 25 wide and 50 high. Both bounds methods start from it
            // and add twice its width at the end.
            [DebuggerStepThrough]
            get { return new Size(25, 50); }
        }
        //-------------------------------------------------------------------
        [Browsable(false)]
        public double MinimumFrameWidth
        {
            // Constant lower bound for the frame width; it does not depend on the stacks.
            [DebuggerStepThrough]
            get { return 400; }
        }
        //-------------------------------------------------------------------
        public override Rect RectangleBounds => GetVerticalArrayBounds();
        //-------------------------------------------------------------------
        public bool ShowDeviceNames
        {
            // Backed by application-wide preferences, so setting it on one array changes what
            // every instance reads. Only this instance raises notifications.
            [DebuggerStepThrough]
            get { return Application.PMPreferences.ShowDeviceNames; }

            set
            {
                Application.PMPreferences.ShowDeviceNames = value;
                // IsGeneric is notified alongside ShowDeviceNames when the preference changes.
                NotifyOfPropertyChange(() => IsGeneric);
                NotifyOfPropertyChange(() => ShowDeviceNames);
            }
        }
        //-------------------------------------------------------------------
        public bool IsGeneric
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsGeneric; }
        }
        //-------------------------------------------------------------------
        public string ProductName
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.ProductName; }
        }
        //-------------------------------------------------------------------
        public int ArrayFrameColumn0Width => ArrayFrameColumnWidth(false);

        public int ArrayFrameColumn1Width => ArrayFrameColumnWidth(true);

        //-------------------------------------------------------------------
        private int ArrayFrameColumnWidth(bool isColumn1)
        {
            // Inspects only the first stack. If any of its cells shows the circuit on the
            // requested side, the column is 133 wide, otherwise 3. With no stacks both columns are
            // 3.
            if (Stacks.Count == 0)
            {
                return 3;
            }

            if (isColumn1)
            {
                // Column 1 follows the second circuit side, CircuitVisibility2.
                if (Stacks[0].Items.Any(cell => cell.CircuitVisibility2 == Visibility.Visible))
                {
                    return 133;
                }
            }
            else
            {
                // Column 0 follows the first circuit side, CircuitVisibility1.
                if (Stacks[0].Items.Any(cell => cell.CircuitVisibility1 == Visibility.Visible))
                {
                    return 133;
                }
            }

            // Example: a first-stack cell with side 1 visible and side 2 hidden gives column 0 a
            // width of 133 and column 1 a width of 3. LabelMargin then becomes Thickness(133, 0,
            // 3, 0).
            return 3;
        }
        //--------------------------------------------------------------------------
        public Thickness LabelMargin => new Thickness(ArrayFrameColumn0Width, 0, ArrayFrameColumn1Width, 0);
        //--------------------------------------------------------------------------
        public override bool IsSelected
        {
            [DebuggerStepThrough]
            get { return base.IsSelected; }

            set
            {
                // The equality check also ends the loop with Select, which assigns IsSelected =
                // true. By then base.IsSelected is already true, so the nested set returns at
                // once.
                if (IsSelected == value) return;
                base.IsSelected = value;
                if (value)
                {
                    // Only a change to true calls Select. A change to false just updates the base
                    // flag and does not call Unselect.
                    Select();
                }
            }
        } // IsSelected
        //-------------------------------------------------------------------
        public virtual Vector SuggestedRackOffset
        {
            get {
                double rackOffset;
                var combinedSizeOfLACs = 0;
                var cellWidths = 0;
                // A stored model offset wins unless the array is stacked on end; stacked-on-end
                // arrays compute the offset every time.
                if (CircuitGridModel.SuggestedRackOffset != null && !IsStackedOnEnd)
                {
                    return CircuitGridModel.SuggestedRackOffset.Value;
                }

                // The default vertical offset is 400. When not stacked, combined is the sum of
                // each stack's widest cell plus 50. Example: widest cells 100 and 120 give 270,
                // half is 135, and a rack region 200 wide gives (35, 400).
                rackOffset = 400;
                
                if (IsStackedOnEnd)
                {
                    // When stacked on end, the tallest stack's height becomes combined and the
                    // summed widths shift the vertical offset. Example: height 300 and widths 220
                    // give 400 + 220 - 300 = 320. Every stack needs at least one cell for Max.
                    combinedSizeOfLACs = Stacks.Max(c => c.Items.Sum(cell => cell.Height));
                    cellWidths = Stacks.Sum(c => c.Items.Max(cell => cell.Width));
                    
                    rackOffset = rackOffset + cellWidths - combinedSizeOfLACs;
                }
                else
                {
                    combinedSizeOfLACs = Stacks.Sum(c => c.Items.Max(cell => cell.Width)) + 50;
                }

                var rackSizeToUse = combinedSizeOfLACs/2.0;
                var halfBreadthOfRack = SuggestedRackRegion.Width/2.0;
                return new Vector(rackSizeToUse - halfBreadthOfRack, rackOffset);
            }
        }
        //-------------------------------------------------------------------
        public int DevicesHeight => Stacks.Max(col => col.Items.Where(cell => cell is PopulatedSpeakerArrayCellViewModel).Sum(cell => cell.Height));
        /// <summary>
        /// Visible in the Configure or Amplify offline design modes when the array has devices and
        /// a non-empty column lacks powered speakers. ShowAmplifyArray below differs only by
        /// requiring Amplify mode.
        /// </summary>
        public Visibility ShowConfigureArray =>
            (_stateMachine.IsInMode(PMOfflineDesign.Configure) ||
             _stateMachine.IsInMode(PMOfflineDesign.Amplify)) &&
            !IsEmpty && !HasPoweredSpeakers
                ? Visibility.Visible
                : Visibility.Collapsed;

        public Visibility ShowAmplifyArray =>
    (
        _stateMachine.IsInMode(PMOfflineDesign.Amplify)) &&
        !IsEmpty && !HasPoweredSpeakers
            ? Visibility.Visible
            : Visibility.Collapsed;

        /// <summary>
        /// Evaluated live from the state machine. The constructor and Handle(IModeChangedMessage)
        /// raise its notification.
        /// </summary>
        public bool ShowBandpasses => _stateMachine.IsInMode(PMDeviceMode.BandpassControl);
        public bool ShowOrientation => _stateMachine.IsInMode(PMDeviceMode.OrientationControl);
        public bool HasPoweredSpeakers
        {
            get
            {
                // Iterates the model's column count, not Stacks.Count, and skips empty columns.
                // The first non-empty column without powered speakers returns false. No columns,
                // or only empty ones, give true, which hides both array buttons.
                for (int i = 0; i < StackCount; i++)
                {
                    var lac = GetLacColumnHelper(i);
                    if (lac.Count > 0)
                    {
                        if (!lac.HasPoweredSpeakers)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

        }
        /// <summary>
        /// Needs all three model checks and a legal custom circuit layout. CanAmplifyCommand also
        /// requires an unassociated bandpass.
        /// </summary>
        public bool CanBeAmplified => CircuitGridModel != null && CircuitGridModel.CanBeAmplified && !HasIllegalCircuitingConfiguration
                                      && CircuitGridModel.CanBeGenericAmplified;
        //-------------------------------------------------------------------
        /// <summary>
        /// Provides the rendering effect for the component while in an unchecked state.
        /// WARNING: See this.Handle(IModeChangedMessage)
        /// </summary>
        public Effect AmplificationErrorEffect
        {
            // Glows red only when unassociated bandpasses exist and the array cannot be amplified;
            // every other case returns null, which removes the effect. The value is computed, so
            // this class re-raises it after mode, element, view, configure and amplify changes.
            get { return HasUnassociatedBandpass ? CanBeAmplified ? null : RedGlowEffect : null; }
        }
        //----------------------------------------------------------------
        public void Select()
        {
            // Returns before any selection work when there is no Controls container, the mouse is
            // over it, or Mouse.DirectlyOver reports no element.
            if (Controls == null || Controls.IsMouseOver || Mouse.DirectlyOver == null)
            {
                return;
            }

            if (StateMachine.IsInMode(PMOnlineControl.OutputControl))
            {
                // Gathers the bandpasses of all circuits, in inside-to-outside circuit order, so
                // that the array toggles them as a unit.
                var bandpasses = GetCircuits().SelectMany(circuit => circuit.Bandpasses).ToList();

                // This surface comes from the service locator, not from the parent used by
                // Surface.
                var surface = ServiceLocator.Instance.GetService<IPMVenueViewModel>();
                if (!surface.IsRubberbanding)
                {
                    // A plain click toggles: all selected clears them, none selected selects them,
                    // and a mixed selection is left as it is. Example: 2 of 4 selected stays 2 of
                    // 4.
                    if (bandpasses.All(bp => bp.IsSelected))
                    {
                        bandpasses.ForEach(bp => bp.Unselect());
                    }
                    else if (bandpasses.All(bp => !bp.IsSelected))
                        bandpasses.ForEach(bp => bp.Select());
                }
                else
                {
                    // During rubber-band selection, this branch only adds bandpasses and never
                    // clears them, and the array itself is marked selected below.
                    if (bandpasses.All(bp => !bp.IsSelected))
                        bandpasses.ForEach(bp => bp.Select());
                }

                if (surface.IsRubberbanding)
                {
                    IsSelected = true;
                }

                // The mute mediator is told after every output-control selection, whether or not
                // any bandpass changed.
                MuteMediator.Instance.BandpassSelectionChanged();
            }
            else
            {
                // Outside OutputControl, selection is just the array's own flag. When Select was
                // reached from the IsSelected setter, this nested set returns at once.
                IsSelected = true;
            }
            
            NotifyOfPropertyChange(()=>IsSelected); 
        } // Select
        //----------------------------------------------------------------
        public void Unselect()
        {
            // Raises the notification before clearing the children. Controls must be set, and each
            // of its children must implement ISimpleSelectable for the Cast. The array's own
            // IsSelected flag is not changed here.
            NotifyOfPropertyChange(() => IsSelected);
            foreach (var c in Controls.Children.Cast<ISimpleSelectable>())
            {
                c.Unselect();
            }
        } // Unselect
        //----------------------------------------------------------------
        public Visibility NameLabelVisibility =>
            Application.PMPreferences.ShowContainerNames
                ? Visibility.Visible
                : Visibility.Collapsed;

        //----------------------------------------------------------------
        public void UpdateNameLabel()
        {
            // The property reads the ShowContainerNames preference live, so a notification is all
            // a preference change needs.
            NotifyOfPropertyChange(() => NameLabelVisibility);
        }
        //----------------------------------------------------------------
        public ICircuit GetCircuitAtPosition(int column, int row)
        {
            // Column and row go to the model unchanged; the model defines what comes back for an
            // empty position.
            return CircuitGridModel.GetCircuitAtPosition(column, row);
        }
       //----------------------------------------------------------------
        public void ResetAutomaticCircuiting()
        {
            // Rebuilds the model's automatic circuiting; no cell bindings are refreshed here.
            CircuitGridModel.ReInitializeCircuiting();
        }
        //----------------------------------------------------------------
        public ushort StackCount
        {
            // The model's column count, which can differ from Stacks.Count and ColumnCount until
            // PopulateCells runs again.
            get { return GriddedModel.ColumnCount; }
        }
        //----------------------------------------------------------------
        public bool TryGetItemPosition(IVenueItem itemToFind, ref int column, ref int row, ref int position)
        {
            // The ref outputs are filled by the gridded model; their values are kept when it
            // reports false.
            return GriddedModel.TryGetItemPosition(itemToFind, ref column, ref row, ref position);
        }
        //----------------------------------------------------------------
        public BasicCircuitModes TopBoxCircuitMode
        {
            [DebuggerStepThrough]
            get
            {
                // The model's mode decides whether the custom circuit editing methods do anything.
                return CircuitGridModel.TopBoxCircuitMode;
            }
        }
        //----------------------------------------------------------------
        public string NameLabel
        {
            // An alias for Name. The setter notifies NameLabel only when the text actually
            // changes.
            get { return Name; }

            set
            {
                if (Name != value)
                {
                    Name = value;
                    NotifyOfPropertyChange(() => NameLabel);
                }
            }
        }
        //-------------------------------------------------------------------
        public List<ICircuitableContainerViewModel> GetAliasedViewModels()
        {
            // The model's list includes the array itself, so the result can include this view
            // model. Aliases without a view model in the presenter are dropped rather than added
            // as null.
            var list = new List<ICircuitableContainerViewModel>();
            
            foreach (var model in CircuitGridModel.AliasedArraysPlusSelf)
            {
                IVenueItem venueModel = model;
                var viewModel = _presenter.FindElement(venueModel);
                
                if (viewModel != null)
                {
                    list.Add(viewModel);
                }
            }

            return list;
        }
        //----------------------------------------------------------------
        public virtual List<IConfigByLAC> GetAliasedColumns(int columnNumber)
        {
            // Returns a fresh empty list here; derived types override it to supply aliased
            // columns.
            return new List<IConfigByLAC>();
        }
        //----------------------------------------------------------------
        public bool ContainsPassiveDevices
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.ContainsPassiveDevices; }
        }
        //----------------------------------------------------------------
        public bool IsEmpty
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsEmpty; }
        }
        //----------------------------------------------------------------
        public virtual bool HasIllegalCircuitingConfiguration
        {
            // Only custom circuiting can be illegal. In that mode, any speaker cell that flags
            // either side marks the whole array, which blocks CanBeAmplified and
            // CanAmplifyCommand. Items of other cell types are skipped by OfType.
            [DebuggerStepThrough]
            get { return CircuitGridModel.TopBoxCircuitMode == BasicCircuitModes.CustomCircuiting &&
                         Stacks.Any(c => c.Items.OfType<SpeakerCellViewModel>().Any(cell => cell != null
                                                                                      && (cell.HasIllegalCircuitingConfiguration1
                                                                                      || cell.HasIllegalCircuitingConfiguration2))); }
        }
        //----------------------------------------------------------------
        public bool InvertYAxis
        {
            get
            {
                // GetVerticalArrayBounds uses this to decide which stacks add height.
                return CircuitGridModel.InvertYAxis;
            }

        }
        //----------------------------------------------------------------
        public bool IsMirrored
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.IsMirrored; }
        }
        //----------------------------------------------------------------
        public OffsetOrientation SuggestedOffsetFrom
        {
            [DebuggerStepThrough]
            get { return CircuitGridModel.SuggestedOffsetFrom; }
        }
        //-------------------------------------------------------------------
        public void UpdateCircuitColors()
        {
            // Bounded by both the model's circuit columns and Stacks.Count, so a model with more
            // columns than built stacks stops at the last stack. Rows come from the model and
            // cells are found by Slot; positions without a cell are skipped.
            for (var c = 0; c < CircuitGridModel.Circuits.Length && c < Stacks.Count; c++)
            {
                for (var r = 0; r < CircuitGridModel.Circuits[c].Length; r++)
                {
                    var slot = r;
                    var cell = Stacks[c].Items.FirstOrDefault(x => x.Slot == slot);
                    if (cell != null)
                    {
                        // Only the four colour bindings are raised here; UpdateCellCircuiting
                        // refreshes the rest of each cell.
                        cell.NotifyOfPropertyChange(() => cell.CircuitConnectorColor1);
                        cell.NotifyOfPropertyChange(() => cell.CircuitConnectorColor2);
                        cell.NotifyOfPropertyChange(() => cell.CircuitBusColor1);
                        cell.NotifyOfPropertyChange(() => cell.CircuitBusColor2);
                    }
                }
            }
        }
        //----------------------------------------------------------------
        public bool CircuitingChanged
        {
            [DebuggerStepThrough] 
            get { return CircuitModel.CircuitingChanged; }
        }
        //----------------------------------------------------------------
        public bool IsStackedOnEnd
        {
            [DebuggerStepThrough] 
            get { return CircuitGridModel.IsStackedOnEnd; }
        }
        //----------------------------------------------------------------
        public Transform StackedOnEndTransform
        {
            [DebuggerStepThrough] 
            get { return CircuitGridModel.StackedOnEndTransform; }
        }
        //----------------------------------------------------------------
        public Transform StackedOnEndTransformInverse
        {
            // Transform.Inverse returns a GeneralTransform, and the as-cast gives null when that
            // is not a MatrixTransform.
            get { return CircuitGridModel.StackedOnEndTransform.Inverse as MatrixTransform; }
        }
        //----------------------------------------------------------------
        protected virtual void Instance_MutingChanged(object sender, EventArgs e)
        {
            // With no model or no circuits, MuteState is left as it is.
            if (Model == null || CircuitGridModel.GetCircuits().Count == 0)
                return;

            // Only associated bandpasses are counted. Example: 3 muted and 1 unmuted give Mixed, 2
            // muted and 0 unmuted give Muted, and 0 muted gives UnMuted even with no associated
            // bandpasses.
            var muted = 0;
            var unmuted = 0;

            foreach (var c in CircuitGridModel.GetCircuits())
            {
                muted += c.Bandpasses.Count(bp => bp.IsMuted && bp.IsAssociated);
                unmuted += c.Bandpasses.Count(bp => !bp.IsMuted && bp.IsAssociated);
            }

            var result = muted == 0
                ? MuteStates.UnMuted
                : unmuted == 0
                    ? MuteStates.Muted
                    : MuteStates.Mixed;

            // Skipped when unchanged, so the notification fires only on a real transition. The
            // existing MuteState object is changed, not replaced.
            if (MuteState == null || MuteState.State == result) return;

            MuteState.State = result;
            NotifyOfPropertyChange(()=>MuteState);
        }
        //----------------------------------------------------------------
        protected void OnAmplifyCommand()
        {
            // The utility takes a list, so this single array is wrapped in one.
            var wrapper = new List<ICircuitableContainerViewModel>()
                                {
                                    this
                                };

            // We need to make sure we don't have anything selected before bringing up the Popup.
            // Popup's consumption of mouse events cause problems with the rest of the UI.
            Surface.UnselectAll();
            // Runs after UnselectAll, following the ordering in the comment above.
            _associateAmpsUtility.AssociateContainers(wrapper);
        }
        //----------------------------------------------------------------
        protected bool CanAmplifyCommand()
        {
            // Adds HasUnassociatedBandpass to the CanBeAmplified checks, so an array with every
            // bandpass associated cannot run the command.
            return CircuitGridModel != null && CircuitGridModel.CanBeAmplified &&
                CircuitGridModel.HasUnassociatedBandpass && !HasIllegalCircuitingConfiguration
                   && CircuitGridModel.CanBeGenericAmplified;
        }
        //----------------------------------------------------------------
        public virtual int GetSlotCount(int column)
        {
            // The model's row count for a column. The connection searches use it as their upper
            // bound, while GetRowCount counts built cells.
            return CircuitGridModel.GetRowCount(column);
        }
        //----------------------------------------------------------------
        public IVenueItem GetItemAtPosition(int column, int row)
        {
            // Reads the model, not the cells in Stacks, so it works before PopulateCells has run.
            return CircuitGridModel.GetItemAtPosition(column, row);
        }
        //----------------------------------------------------------------
        public void CopyCircuitInfo()
        {
            CircuitGridModel.CopyCircuitInfo();
        }
        //----------------------------------------------------------------
        public void ReInitializeBandpassAssociations()
        {
            // ConfigureArray calls this on each alias when the dialog returns false.
            CircuitGridModel.ReInitializeBandpassAssociations();
        }
        //----------------------------------------------------------------
        public void AddRearFiringItem(IVenueItem item)
        {
            // Adds the item to the model's rear-firing set; IsCircuitRearFiring and
            // HasRearFiringSpeakers read from the same model.
            CircuitGridModel.AddRearFiringItem(item);
        }
        //----------------------------------------------------------------
        public void RemoveRearFiringItem(IVenueItem item)
        {
            CircuitGridModel.RemoveRearFiringItem(item);
        }
        //-------------------------------------------------------------------
        public bool Contains(IVenueItem item)
        {
            // Asks the model, not Stacks.
            return Model.Contains(item);
        }
        //----------------------------------------------------------------
        public ICircuit GetCircuitById(int id)
        {
            // Looks up by circuit id in the model; GetColumnForCircuitId maps an id to its column.
            return CircuitGridModel.GetCircuitById(id);
        }
        //----------------------------------------------------------------
        public void PushAllLACDataToAmps()
        {
            CircuitGridModel.PushAllLACDataToAmps();
        }
        //----------------------------------------------------------------
        public void SendGenericSpeakerSettings()
        {
            CircuitGridModel.SendGenericSpeakerSettings();
        }
        //----------------------------------------------------------------
        protected void PopulateCells()
        {
            // Rebuilds Stacks from scratch, with one stack per model column and NumRows taken from
            // the model.
            Stacks.Clear();
            for (ushort i = 0; i < CircuitGridModel.ColumnCount; i++)
            {
                var count = CircuitGridModel.GetRowCount(i);
                Stacks.Add(new SpeakerStackViewModel(this, Surface){ Index=i, NumRows = (ushort)CircuitGridModel.GetRowCount(i)});
                for (ushort t = 0; t < count; t++)
                {
                    // Positions without a key get no cell, so a stack can hold fewer items than
                    // NumRows; GetRowCount then reports the smaller count.
                    var key = CircuitGridModel.GetKeyAtPosition(i, t);
                    
                    if ( key != null)
                    {
                        // The cell's model is matched from _items by key equality, and every item
                        // must implement IHaveKey<IVenueElementKey> for the cast. When nothing
                        // matches, null is passed to AddItem together with slot t.
                        Stacks[i].AddItem(_items.FirstOrDefault(c => ((IHaveKey<IVenueElementKey>)c).Key.Equals(key)),t);
                    }
                }
            }
        }
        //----------------------------------------------------------------
        public bool AreInSameCircuit(int column1, int row1, int column2, int row2)
        {
            // The model compares the two positions; this view model adds nothing to the test.
            return CircuitGridModel.AreInSameCircuit(column1, row1, column2, row2);
        }
        //-------------------------------------------------------------------
        public bool SharesLaterCircuitInColumn(int column, int row)
        {
            return CircuitGridModel.SharesLaterCircuitInColumn(column, row);
        }
        //-------------------------------------------------------------------
        public bool AreModelsTheSame(int column1, int row1, int column2, int row2)
        {
            return CircuitGridModel.AreModelsTheSame(column1, row1, column2, row2);
        }
        //-------------------------------------------------------------------
        public List<ICircuit> GetCircuits()
        {
            // Circuits come sorted inside to outside. Select, GetBandpasses and
            // IsStackCircuitedIndividually use this list.
            return CircuitGridModel.GetCircuitsSortedInsideToOutside();
        }
        ///-------------------------------------------------------------------
        public List<IBandpass> GetBandpasses()
        {
            // Joins each circuit's bandpasses in circuit order.
            var result = new List<IBandpass>();
            var circuits = GetCircuits();
            foreach (var c in circuits)
            {
                result.AddRange(c.Bandpasses);
            }
            return result;
        }
        //-------------------------------------------------------------------
        public int GetNumSpeakersOnBusCircuit(int stack, int slot, bool isRightSide)
        {
            int row1, row2;
            // Finds the two connection rows for the chosen side; with fewer than two, the bus
            // carries nothing and 0 is returned.
            GetCellConnections(stack, slot, out row1, out row2, isRightSide);
            if (row1 == -1 || row2 == -1) return 0;

            // Counts circuits in the whole column that carry row1's circuit id. Example:
            // connections at rows 1 and 3, row 1 holding id 7, and the column listing id 7 three
            // times give 3.
            var circuits = CircuitGridModel.Circuits[stack];
            var id = circuits[row1].Id;
            var circuitCount = CircuitGridModel.GetCircuitsInColumn(stack).Count(c => c.Id == id);
            return circuitCount;
        }

        //----------------------------------------------------------------
        public void CircuitThisCell(int stack, int slot, bool isAltSide, bool doCircuit)
        {
            // Only custom circuiting can be edited by hand, and the position must be valid before
            // Circuits is indexed.
            if (TopBoxCircuitMode != BasicCircuitModes.CustomCircuiting || !CircuitGridModel.IsPositionValid(stack, slot))
            {
                return;
            }

            int connectRow1, connectRow2;

            // Circuiting searches by visible connectors and matching speakers. Uncircuiting
            // searches by the existing circuit id, because the cells to be separated already share
            // it.
            if (doCircuit)
            {
                GetCellConnections(stack, slot, out connectRow1, out connectRow2, isAltSide);
            }
            else
            {
                GetCellConnectionsByCircuit(stack, slot, out connectRow1, out connectRow2);
            }


            // Both ends are required, and the edit stops here before the user is asked anything.
            if (connectRow1 == -1 || connectRow2 == -1)
            {
                return;
            }

            // A false result from VerifyDataDeletion stops the edit with the model unchanged.
            if (!_groupingToolboxViewModel.VerifyDataDeletion(CircuitGridModel,true,false,false))
            {
                return;
            }

            if (doCircuit)
            {
                CircuitGridModel.CircuitCellsInColumn(stack, connectRow1, connectRow2);
            }
            else
            {
                CircuitGridModel.UnCircuitCellsInColumn(stack, connectRow1, connectRow2, false);
            }

            // Aliased arrays copy this column's circuits before the picker images refresh.
            CircuitAliasedContainers(stack);
            UpdateCustomPickerImages(isAltSide, stack, connectRow1, connectRow2);
        }
        //----------------------------------------------------------------
        protected Rect GetHorizontalArrayBounds()
        {
            // Height and width start from FrameSize; cell Width and Height are swapped here
            // because the array lies horizontally.
            var arrayFrameHeight = FrameSize.Height;
            var arrayFrameWidth = FrameSize.Width;
            // Calculate the height of the array frame by getting
            // the height of the widest Lac view model.  We actually need the
            // width of the lac as we are using the Y as the array's height
            foreach (var cell in Stacks.SelectMany(speakerStackViewModel => speakerStackViewModel.Items))
            {
                // Each cell's Height is added to the running width. When a cell's Height exceeds
                // the width so far, the height becomes that cell's Width. Example: two 200x100
                // cells give height 200 and width 25 + 100 + 100 + 50 = 275.
                if (cell.Height>arrayFrameWidth)
                {
                    arrayFrameHeight = cell.Width;
                }

                arrayFrameWidth += cell.Height;
            }
            // config array frame doesn't support horizontal Lac orientation...default is top box circuitting.
            // top box circuitting devices usually have an odd width to height ratio (wider horizontal than vertical)
            // the array frame is evaluated as a rectangleto accomadate the largest of bounds (same logic used to calc. original vertical size).
            // so we just need to double the amount of width added for the array frame
            arrayFrameWidth += FrameSize.Width*2.0;
            // The rectangle is anchored at Location; only its size is computed.
            return new Rect(Location,new Size(arrayFrameWidth, arrayFrameHeight));
        }
        //----------------------------------------------------------------
        protected Rect GetVerticalArrayBounds()
        {
            // Starts from the 25 by 50 frame allowance before the cells are added.
            var arrayFrameHeight = FrameSize.Height;
            var arrayFrameWidth = FrameSize.Width;

            var stackNumber = 0;

            // Calculate the height of the array frame by getting
            // the height of the tallest Lac view model.
            foreach (var speakerStackViewModel in Stacks)
            {
                // With InvertYAxis set, only the first stack's cells add height; otherwise every
                // cell of every stack adds its height.
                var currentStackNumber = ++stackNumber;
           
                int cellWidth = 0;
                 foreach (var cell in speakerStackViewModel.Items)
                {
                    if (cell.Width > cellWidth)
                    {
                        cellWidth = cell.Width;
                    }

                     if (InvertYAxis && currentStackNumber == 1)
                     {
                         arrayFrameHeight = arrayFrameHeight + cell.Height;
                     }
                     else if (!InvertYAxis) 
                     {
                         arrayFrameHeight = arrayFrameHeight + cell.Height; 
                     }
                }

                // Each stack widens the frame by its widest cell.
                arrayFrameWidth += cellWidth;
            }
            
            var pm = Model as CircuitableGriddedNodeCollection;

            // Inverted arrays get 50 extra width, and each gap between stacks adds 30.
            var extraOffset = pm != null && pm.InvertYAxis ? 50 : 0;

            // Example: two stacks of three 100x40 cells, not inverted, give height 50 + 6*40 = 290
            // and width 25 + 200 + 50 + 30 = 305. The inverted case gives height 170 and width
            // 355.
            arrayFrameWidth += FrameSize.Width * 2.0 + extraOffset + (Stacks.Count - 1) * 30;
            
            return new Rect(Location, new Size(arrayFrameWidth, arrayFrameHeight));
        }
        //----------------------------------------------------------------
        public void CircuitThisCellWithPrevious(int stack, int slot, bool isAltSide, bool doPrevious, bool doCircuit)
        {
            // Same guard as CircuitThisCell: custom circuiting only, and a valid position.
            if (TopBoxCircuitMode != BasicCircuitModes.CustomCircuiting || !CircuitGridModel.IsPositionValid(stack, slot))
            {
                return;
            }

            int connectSlot;

            if (doCircuit)
            {
                // Unmirrored arrays search for the nearest connectable cell of the same speaker in
                // the chosen direction. Mirrored arrays pair with the mirror slot instead,
                // ignoring doPrevious; for example, slot 2 of 8 rows pairs with 8 - 2 - 1 = 5.
                if (!IsMirrored)
                {
                    FindNearestConnection(stack, slot, isAltSide, doPrevious, out connectSlot);
                }
                else
                {
                    connectSlot = CircuitGridModel.GetRowCount(stack) - slot - 1;
                }
            }
            else
            {
                // Uncircuiting finds the nearest slot already on this slot's circuit, in the
                // chosen direction.
                GetNearestCellConnectionsByCircuit(stack, slot, doPrevious, out connectSlot);
                
            }

            // Confirmation comes before the partner check, so a click with no partner still goes
            // through VerifyDataDeletion.
            if (!_groupingToolboxViewModel.VerifyDataDeletion(CircuitGridModel, true, false, false))
            {
                return;
            }

            // -1 means no partner was found; then the model, aliases and picker images stay
            // unchanged.
            if (connectSlot != -1)
            {
                if (doCircuit)
                {
                    CircuitGridModel.CircuitCellsInColumn(stack, slot, connectSlot);
                }
                else
                {
                    CircuitGridModel.UnCircuitCellsInColumn(stack, slot, connectSlot, false);
                }


                CircuitAliasedContainers(stack);
                UpdateCustomPickerImages(isAltSide, stack, slot, connectSlot);
            }

            // Published after each confirmed attempt, with or without a partner; a declined
            // confirmation returns before this line.
            _events.Publish(new CustomCircuitChangedEvent());

        }
        //----------------------------------------------------------------
        private void UpdateCustomPickerImages(bool isAltSide, int stack, int slot1, int slot2)
        {
            // cell1 is the clicked slot and gets its previous picker image, and cell2 is the
            // partner and gets its later image. The alt side uses the 2 variants. Slots without a
            // cell are skipped by the null-conditional calls.
            var cell1 = Stacks[stack].Items.FirstOrDefault(x => x.Slot == slot1);
            var cell2 = Stacks[stack].Items.FirstOrDefault(x => x.Slot == slot2);
            if (isAltSide)
            {
                cell1?.NotifyOfPropertyChange(
                    () => cell1.CircuitPickerImageSourcePrev2);
                cell2?.NotifyOfPropertyChange(
                    () => cell2.CircuitPickerImageSourceLater2);
                return;
            }

            cell1?.NotifyOfPropertyChange(
                () => cell1.CircuitPickerImageSourcePrev1);
            cell2?.NotifyOfPropertyChange(
                () => cell2.CircuitPickerImageSourceLater1);
        }
        //----------------------------------------------------------------
        private void FindNearestConnection(int stack, int slot, bool isRightSide, bool searchPrevious, out int connectSlot)
        {
            // Stays -1 when nothing matches. A candidate needs a visible connector on the
            // requested side and the same speaker model as the clicked slot.
            connectSlot = -1;
            var target = CircuitGridModel.GNCSpeakerModels[stack][slot];

            if (searchPrevious)
            {
                // Scans downward from slot - 1 and takes the nearest match. The upward scan below
                // runs to the end of the model's circuit column.
                for (var i = slot - 1; i >= 0; i--)
                {
                    if (CellHasConnector(stack, i, isRightSide) && CircuitGridModel.IsSameSpeaker(target, stack, i))
                    {
                        connectSlot = i;
                        return;
                    }
                }
            }
            else
            {
                for (var i = slot + 1; i < CircuitGridModel.Circuits[stack].Count(); i++)
                {
                    if (CellHasConnector(stack, i, isRightSide) && CircuitGridModel.IsSameSpeaker(target, stack, i))
                    {
                        connectSlot = i;
                        return;
                    }
                }
            }
        }
        //----------------------------------------------------------------
        protected void GetNearestCellConnectionsByCircuit(int stack, int slot, bool doPrevious, out int connectSlot)
        {
            // Works like FindNearestConnection but matches the circuit id only, with no connector
            // or speaker test. Example: ids 4,5,5,4 and slot 3 searching previous return slot 0.
            connectSlot = -1;
            var id = CircuitGridModel.Circuits[stack][slot].Id;
            var circuits = CircuitGridModel.Circuits[stack];

            if (doPrevious)
            {
                for (var m = slot - 1; m >= 0; m--)
                {
                    if (circuits[m].Id == id)
                    {
                        connectSlot = m;
                        return;
                    }
                }
            }
            else
            {
                for (var i = slot + 1; i < circuits.Count(); i++)
                {
                    if (circuits[i].Id == id)
                    {
                        connectSlot = i;
                        return;
                    }
                }
            }
        }
        //----------------------------------------------------------------
        public void UpdateCellCircuiting()
        {
            // Walks every model circuit position. Null circuits, stacks beyond Stacks.Count and
            // slots without a cell are skipped.
            for (var stackNum = 0; stackNum < CircuitGridModel.Circuits.Length; stackNum++)
            {
              
                for (var cellNum = 0; cellNum < CircuitGridModel.Circuits[stackNum].Length; cellNum++)
                {
                    var circuit = CircuitGridModel.Circuits[stackNum][cellNum];

                   
                    if (circuit != null)
                    {
                        if (stackNum < Stacks.Count && Stacks[stackNum].Items != null)
                        {

                            var row = cellNum;

                            var cell = Stacks[stackNum].Items.FirstOrDefault(x=>x.Slot==row);
                            if (cell != null)
                            {
                                // Each refreshed cell also re-raises the frame widths and the
                                // label margin.
                                RefreshCellBindings(cell);
                            }
                        }
                    }
                }
            }
            // User groups are validated once after the loop, even when no cell was refreshed.
            _groupingToolboxViewModel.ValidateUserGroups();
        }
        //----------------------------------------------------------------
        private void RefreshCellBindings(SpeakerCellViewModel cell)
        {
            cell.RefreshCellBindings(IsStackedOnEnd);
            // The frame column widths depend on the first stack's circuit visibility, so they are
            // re-raised whenever a cell's bindings refresh.
            NotifyOfPropertyChange(() => ArrayFrameColumn0Width);
            NotifyOfPropertyChange(() => ArrayFrameColumn1Width);
            NotifyOfPropertyChange(() => LabelMargin);
        }
        //-------------------------------------------------------------------
        private void CircuitAliasedContainers(int column)
        {
            // This array is the source and is skipped; only aliases that are
            // SpeakerCollectionBaseViewModel copy the column.
            foreach (var vm in GetAliasedViewModels())
            {
                if (Equals(vm, this))
                {
                    continue;
                }

                if (vm is SpeakerCollectionBaseViewModel vmBase)
                {
                    // The sync runs on the alias's model, with this model as the source for the
                    // one column.
                    vmBase.CircuitGridModel.SyncCircuitsInColumnWithOtherModel(CircuitGridModel, column);
                }
            }
        }
        //----------------------------------------------------------------
        protected void GetCellConnections(int column, int row, out int connectRow1, out int connectRow2, bool isRightSide)
        {
            // connectRow1 takes the clicked row when it has a connector. Higher rows are searched
            // next, and a second match there ends the search; otherwise the lower search fills
            // what is missing.
            if (!IsMirrored)
            {
                connectRow1 = -1;
                connectRow2 = -1;

                if (CellHasConnector(column, row, isRightSide))
                {
                    connectRow1 = row;
                }

                // Example: row 2 with a connector and matches at rows 3 and 5 give (2, 3). Row 2
                // without a connector, row 4 as the only higher match and row 1 below give (4, 1).
                if (SearchHigherCellConnections(column, row, isRightSide, ref connectRow1, ref connectRow2))
                {
                    return;
                }

                SearchLowerCellConnections(column, row, isRightSide, ref connectRow1, ref connectRow2);
            }
            else
            {
                // Mirrored: the row pairs with its mirror, for example row 1 of 6 with row 4,
                // without checking connectors.
                connectRow1 = row;
                connectRow2 = CircuitGridModel.GetRowCount(column) - row - 1;
            }
        }
        //----------------------------------------------------------------
        private void SearchLowerCellConnections(int column, int row, bool isRightSide, ref int connectRow1, ref int connectRow2)
        {
            // Fills connectRow1 first when it is still -1, then connectRow2, and stops there.
            // Candidates need a connector on the side and the same speaker as the clicked row.
            var target = CircuitGridModel.GNCSpeakerModels[column][row];

            for (var i = row - 1; i >= 0; i--)
            {
                if (CellHasConnector(column, i, isRightSide) && CircuitGridModel.IsSameSpeaker(target, column, i))
                {
                    if (connectRow1 == -1)
                    {
                        connectRow1 = i;
                    }
                    else
                    {
                        connectRow2 = i;
                        return;
                    }
                }
            }
        }
        //----------------------------------------------------------------
        public bool HasPreviousCellConnection(int stack, int slot, bool isAltSide)
        {
            // True when any lower slot shares this slot's circuit id; Circuits[stack][slot] must
            // not be null.
            var id = CircuitGridModel.Circuits[stack][slot].Id;

            for (var i = slot - 1; i >= 0; i--)
            {
                if (CircuitGridModel.Circuits[stack][i].Id == id)
                {
                    return true;
                }
            }

            return false;
        }
        //----------------------------------------------------------------
        private bool SearchHigherCellConnections(int column, int row, bool isRightSide, ref int connectRow1, ref int connectRow2)
        {
            // Returns true only when it set connectRow2. Finding only connectRow1 returns false,
            // so GetCellConnections goes on to search below.
            var target = CircuitGridModel.GNCSpeakerModels[column][row];

            for (var i = row + 1; i < GetSlotCount(column); i++)
            {
                if (CellHasConnector(column, i, isRightSide) && CircuitGridModel.IsSameSpeaker(target, column, i))
                {
                    if (connectRow1 == -1)
                    {
                        connectRow1 = i;
                    }
                    else
                    {
                        connectRow2 = i;
                        return true;
                    }
                }
            }
            return false;
        }
        //----------------------------------------------------------------
        public bool HasLaterCellConnection(int stack, int slot, bool isAltSide)
        {
            // Mirrors HasPreviousCellConnection upward, bounded by the model's row count.
            var id = CircuitGridModel.Circuits[stack][slot].Id;
          
            for (var i = slot + 1; i < GetSlotCount(stack); i++)
            {
                if (CircuitGridModel.Circuits[stack][i].Id == id)
                {
                    return true;
                }
            }

            return false;
        }
        //----------------------------------------------------------------
        private bool CellHasConnector(int column, int row, bool isRightSide)
        {
            // Cells that are not built or not populated never connect. isRightSide false reads
            // side 1 visibility, and true reads side 2.
            var cell = GetPopulatedCell(column, row);
            if (cell?.Model == null) return false;
            return ((!isRightSide && cell.CircuitConnectorVisibility1 == Visibility.Visible)
                || isRightSide && cell.CircuitConnectorVisibility2 == Visibility.Visible);
        }
        //----------------------------------------------------------------
        public SpeakerCellViewModel GetPopulatedCell(int stack, int slot)
        {
            // SingleOrDefault needs each slot to appear at most once in a stack; stack must not be
            // negative.
            if (stack < Stacks.Count && Stacks[stack] != null)
            {
                return Stacks[stack].Items.SingleOrDefault(c => c.Slot == slot);
            }
            return null;
        }
        //----------------------------------------------------------------
        protected void GetCellConnectionsByCircuit(int stack, int slot, out int connectRow1, out int connectRow2)
        {
            // Both rows default to -1, which callers read as no connection.
            connectRow1 = -1;
            connectRow2 = -1;
        
            if (!IsMirrored)
            {
                var id = CircuitGridModel.Circuits[stack][slot].Id;
                // The clicked slot becomes connectRow1 only when its circuit id occurs more than
                // once in the column, that is, when the circuit is actually shared.
                if (CircuitGridModel.Circuits[stack].Count(c => c.Id == id) > 1)
                {
                    connectRow1 = slot;
                }

                // Example: ids 1,2,2,2 and slot 1 give row1 = 1, and the higher search gives row2
                // = 2. Slot 3 gives row1 = 3, finds nothing higher, and the lower search gives
                // row2 = 2.
                if (SearchHigherCellConnectionsByCircuit(stack, slot, id, ref connectRow1, ref connectRow2))
                {
                    return;
                }

                SearchLowerCellConnectionsByCircuit(stack, slot, id, ref connectRow1, ref connectRow2);
            }
            else
            {
                // Mirrored arrays pair the slot with its mirror, exactly as GetCellConnections
                // does.
                connectRow1 = slot;
                connectRow2 = CircuitGridModel.GetRowCount(stack) - slot - 1;
            }
        }
        //----------------------------------------------------------------
        private void SearchLowerCellConnectionsByCircuit(int column, int row, int circuitId, ref int connectRow1, ref int connectRow2)
        {
            // Same fill order as SearchLowerCellConnections, but matching the circuit id only.
            for (var i = row - 1; i >= 0; i--)
            {
                if (CircuitGridModel.Circuits[column][i].Id == circuitId)
                {
                    if (connectRow1 == -1)
                    {
                        connectRow1 = i;
                    }
                    else
                    {
                        connectRow2 = i;
                        return;
                    }
                }
            }
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Searches the higher cell connections by circuit.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="row">The row.</param>
        /// <param name="circuitId">The circuit id.</param>
        /// <param name="connectRow1">The connect row1.</param>
        /// <param name="connectRow2">The connect row2.</param>
        /// <returns>
        /// true if 2 connection points are found, else false
        /// </returns>
        private bool SearchHigherCellConnectionsByCircuit(int column, int row, int circuitId, ref int connectRow1, ref int connectRow2)
        {
            // Bounded by GetSlotCount, so Circuits[column] must have at least that many entries.
            for (var i = row + 1; i < GetSlotCount(column); i++)
            {
                if (CircuitGridModel.Circuits[column][i].Id == circuitId)
                {
                    if (connectRow1 == -1)
                    {
                        connectRow1 = i;
                        
                    }
                    else
                    {
                      
                        connectRow2 = i;
                        return true;
                    }
                }
            }

            return false;
        }
        //----------------------------------------------------------------
        public bool HasSharedCircuit(int stack, int slot, bool isRight = false)
        {
            if (!IsMirrored)
            {
                // Unmirrored, shared means more than one speaker on the same circuit with the same
                // orientation on the requested side.
                return CircuitGridModel.NumSpeakersOnSameCircuitAndOrientation(stack, slot,isRight) > 1;
            }

            // A circuit column shorter than the slot count counts as not shared, which also keeps
            // the indexing below in range.
            if (CircuitGridModel.Circuits[stack].Length < GetSlotCount(stack))
            {
                return false;
            }

            int center1;
            int center2;
            // center1 is the upper and center2 the lower edge of the centre band. Example: 16
            // slots, not a distributed fill, give 13 and 2, so slots 2 to 13 are centre and 0, 1,
            // 14, 15 are outer. With 12 or fewer slots the whole column is centre.
            GetLeftRightCenters(CircuitGridModel.GetRowCount(stack), out center1, out center2);

            var circuit = GetCircuitAtPosition(stack, slot);
            if (circuit == null)
            {
                return false;
            }

            var id = GetCircuitAtPosition(stack, slot).Id;

            // A centre slot on the left side is shared when another centre slot carries its
            // circuit id.
            if (slot >= center2 && slot <= center1 && !isRight)
            {
                for (var i = center2; i < GetSlotCount(stack) && i <= center1; i++)
                {
                    if (i != slot  && CircuitGridModel.Circuits[stack][i] != null &&  CircuitGridModel.Circuits[stack][i].Id == id)
                    {
                       
                        return true;
                    }
                }
            }
            else if (slot < center2 || slot > center1)
            {
                if (isRight) // do not need to check on left if are here and already one right...no way a center circuit could cross both sides
                {
                    // An outer slot on the right side is shared when another outer slot carries
                    // its id; the centre band is skipped. Centre slots on the right and outer
                    // slots on the left return false.
                    for (var i = 0; i < GetSlotCount(stack); i++)
                    {
                        if (i == slot)
                        {
                            continue;
                        }

                        if (i>=center2 && i <=center1)  // counted circuits in center already
                        {
                            continue;
                        }

                        if (CircuitGridModel.Circuits[stack][i] !=null &&CircuitGridModel.Circuits[stack][i].Id == id)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        //----------------------------------------------------------------
        public bool HasSharedCircuits(int stack, bool isAltSide)
        {
            // Reads each cell's cached shared flag for the requested side; stack must be a valid
            // index into Stacks.
            var column = Stacks[stack];

            for (var i = 0; i < column.Items.Count(); i++)
            {
                var cell = column.Items[i];

                if (cell == null) continue;
                if ((isAltSide && cell.HasSharedCircuit2) || (!isAltSide && cell.HasSharedCircuit1))
                {
                    return true;
                }
            }

            return false;
        }
        //----------------------------------------------------------------
        public MuteStates GetCircuitMuteState(ICircuit circuit)
        {
            TelnetLog.Assert(circuit != null);
            // Only associated bandpasses count. With none, All is vacuously true and Muted is
            // returned. Example: 2 of 3 muted gives Mixed.
            var bandPasses = circuit.Bandpasses.Where(c => c.IsAssociated).ToList();

            // Determine if every Bandpass is muted.
            if (bandPasses.All(bp => bp.IsMuted) == true)
            {
                return MuteStates.Muted;
            }

            // Determine if any Bandpass are muted.
            if (bandPasses.All(bp => bp.IsMuted == false))
            {
                return MuteStates.UnMuted;
            }

            return MuteStates.Mixed;
        }
        //----------------------------------------------------------------
        public VenueData CreateVenueDataItem()
        {
            return new VenueData();
        }
        //----------------------------------------------------------------
        public void GetLeftRightCenters(int numSlots, out int left, out int right)
        {
            // A distributed fill, or 12 or fewer slots, makes left the last slot and right 0.
            // Otherwise left = half + 5, plus 1 when odd, and right = half - 6; for example, 14
            // slots give 12 and 1, and 15 slots give 13 and 1.
            var hasOdd = numSlots%2 > 0 ? 1 : 0;
            var half = numSlots/2;

            if (IsDF)
            {
                left = numSlots - 1;
                right = 0;
            }
            else
            {
                left = numSlots > 12 ? half + 5 + hasOdd : numSlots - 1;
                right = numSlots > 12 ? half - 6 : 0;
            }
        }
        //----------------------------------------------------------------
        public bool CircuitBusNeeded(int stack, int slot, bool isAltSide)
        {
            // A stack beyond the built Stacks needs no bus.
            if (stack >= Stacks.Count)
            {
                return false;
            }

            // Cells are split at the boundary just above slot: the slot and everything below it
            // versus everything above it.
            var cellsHereOrPrevious = Stacks[stack].Items.Where(c => c.Slot <= slot).ToList();
            var cellsLater = Stacks[stack].Items.Where(c => c.Slot > slot).ToList();

            if (!IsMirrored)
            {
                // A distributed fill with a non-default rack orientation draws the bus toward
                // lower slots. The bus is needed when any lower cell shares this slot's circuit
                // and orientation.
                if (IsDF && AssociatedRackOrientation != HouseOrientation.Default)
                {
                    var cellsPrevious = Stacks[stack].Items.Where(c => c.Slot < slot).ToList();
                    
                    if (cellsPrevious.Any(
                        c =>
                            CircuitGridModel.AreInSameCircuitAndOrientation(stack, slot, c.Stack, c.Slot,
                                                                            isAltSide)))
                    {
                        return true;
                    }
                }
                else
                {
                    // Otherwise the bus is needed when this slot shares a circuit with a higher
                    // cell, or when a circuit crosses the boundary. Example: slots 1 and 4 on one
                    // circuit need a bus at slots 1, 2 and 3 but not at 0 or 4.
                    if (cellsLater.Any(
                       c =>
                        CircuitGridModel.AreInSameCircuitAndOrientation(stack, slot, c.Stack, c.Slot,
                                                                        isAltSide)))
                    {
                        return true;
                    }

                    if (cellsHereOrPrevious.Any(
                        c => cellsLater.Any(
                            x =>
                            CircuitGridModel.AreInSameCircuitAndOrientation(c.Stack, c.Slot, x.Stack, x.Slot,
                                                                            isAltSide))))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (IsDF)
                {
                    // A mirrored distributed fill draws only on side 1. Cells at or above the slot
                    // and cells below it must both include shared side-1 circuits.
                    var cellsLaterDF = Stacks[stack].Items.Where(c => c.Slot >= slot).ToList();
                    var cellsPreviousDF = Stacks[stack].Items.Where(c => c.Slot < slot).ToList();

                    if (cellsLaterDF.Any(c => c.HasSharedCircuit1))
                    {
                        if (cellsPreviousDF.Any(c => c.HasSharedCircuit1) && !isAltSide)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Other mirrored arrays need shared cells on both sides of the boundary: side
                    // 1 for the main side and side 2 for the alt side.
                    if (cellsHereOrPrevious.Any(c => c.HasSharedCircuit1))
                    {
                        if (cellsLater.Any(c => c.HasSharedCircuit1) && !isAltSide)
                        {
                            return true;
                        }
                    }

                    if (cellsHereOrPrevious.Any(c => c.HasSharedCircuit2))
                    {
                        if (cellsLater.Any(c => c.HasSharedCircuit2))
                        {
                            if (isAltSide)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        //----------------------------------------------------------------
       
        public bool CustomCircuitBusNeeded(int stack, int slot, bool isAltSide)
        {
            // There is no range check here, so stack must index Stacks.
            var cellsHereOrPrevious = Stacks[stack].Items.Where(c => c.Slot <= slot).ToList();
            var cellsLater = Stacks[stack].Items.Where(c => c.Slot > slot).ToList();

            // Uses speaker compatibility rather than circuit membership, but the same
            // distributed-fill orientation rule as CircuitBusNeeded.
            if (IsDF && AssociatedRackOrientation != HouseOrientation.Default)
            {
                var cellsPrevious = Stacks[stack].Items.Where(c => c.Slot < slot).ToList();

                if (cellsPrevious.Any(c =>
                                      CircuitGridModel.AreCompatibleSpeakers(stack, slot, c.Stack, c.Slot, isAltSide)))
                {
                    return true;
                }

                return false;
            }

            // True when any cell above the slot is compatible with any cell at or below it.
            if (cellsLater.Any(c => cellsHereOrPrevious.Any(
                x =>
                CircuitGridModel.AreCompatibleSpeakers(c.Stack, c.Slot, x.Stack, x.Slot,
                                                       isAltSide))))
            {
                return true;
            }

            return false;

        }
        //----------------------------------------------------------------
        public bool IsStackCircuitedIndividually(int stack)
        {
            // True when the number of circuits in this column equals its slot count. Example: 4
            // slots with 4 circuits give true, and 4 slots with 2 circuits give false.
            var slotCount = GetSlotCount(stack);
            var circuitsWithMatchingStack = GetCircuits().Count(c => stack == GetColumnForCircuitId(c.Id));
            return slotCount == circuitsWithMatchingStack;
        }
        //----------------------------------------------------------------
        public int GetColumnForCircuitId(int id)
        {
            return CircuitGridModel.GetCircuitColumn(id);
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Gets the bus width for the specified circuit
        /// if this container does not use mirrioring, then 
        /// the bus (vertical height) is always 1.  if mirroring,
        /// then if the circuit spans into the other circuit, it is 2
        /// otherwise 1
        /// bus widths are used for routing of underneath the speaker boxes
        /// it is a value in tems of number of routing lanes 
        /// </summary>
        /// <param name="stack">The stack.</param>
        /// <param name="slot">The slot.</param>
        /// <param name="isAltSide">if set to <c>true</c> [is alt side].</param>
        /// <returns></returns>
        public virtual int GetBusWidth(int stack, int slot, bool isAltSide)
        {
            if (!IsMirrored)
            {
                return 1;
            }

            // In the lower half, the width counts shared cells below the centre at or under slot;
            // in the upper half, it counts shared cells above slot. Example: 8 slots, with side 1
            // shared at 0, 1, 3, 5 and 6, give 3 - 1 = 2 at slot 1 and 2 - 1 = 1 at slot 5.
            var centerSlot = GetSlotCount(stack)/2;

            if (slot < centerSlot)
            {
                var cellsBelow = Stacks[stack].Items.Where(c => c.Slot < centerSlot).ToList();
                if (!isAltSide)
                {
                    return cellsBelow.Count(c => c.HasSharedCircuit1) - cellsBelow.Count(c => c.HasSharedCircuit1 && c.Slot > slot);
                }

                return cellsBelow.Count(c => c.HasSharedCircuit2) - cellsBelow.Count(c => c.HasSharedCircuit2 && c.Slot > slot);
            }
            var cellsAbove = Stacks[stack].Items.Where(c => c.Slot >= centerSlot).ToList();
            if (!isAltSide)
            {
                return cellsAbove.Count(c => c.HasSharedCircuit1)- cellsAbove.Count(c => c.HasSharedCircuit1 && !(c.Slot > slot));
            }

            return cellsAbove.Count(c => c.HasSharedCircuit2) - cellsAbove.Count(c => c.HasSharedCircuit2 && !(c.Slot > slot));
        }
        //----------------------------------------------------------------
        protected void OnMuteCommand()
        {
            // Mixed and UnMuted both go to Muted, and Muted goes to UnMuted. The mediator then
            // mutes or unmutes the whole container, and the notification is raised on the same
            // MuteState object.
            MuteState.State = ToggleMuteState(MuteState.State);
            if (MuteState.State == MuteStates.Muted)
            {
                MuteAll();
            }
            else if (MuteState.State == MuteStates.UnMuted)
            {
                UnMuteAll();
            }
            NotifyOfPropertyChange(()=>MuteState);
        }
        //----------------------------------------------------------------
        protected MuteStates ToggleMuteState(MuteStates currentMuteState)
        {
            if (currentMuteState == MuteStates.Mixed ||
                       currentMuteState == MuteStates.UnMuted)
            {
                return MuteStates.Muted;
            }
            return MuteStates.UnMuted;
        }
        //----------------------------------------------------------------
        protected bool CanMuteCommand()
        {
            // Muting is allowed only when the mediator is used for muting, the selection is not
            // solo, and mute protection is off.
            return MuteMediator.Instance.IsUsedForMuting && !MuteMediator.Instance.IsSoloSelection && !MuteMediator.Instance.IsMuteProtectionEnabled;
        }
        //----------------------------------------------------------------
        private void MuteAll()
        {
            // Mutes the whole container model through the mediator, not individual bandpasses.
            MuteMediator.Instance.MuteContainer(CircuitGridModel);
        }
        //----------------------------------------------------------------
        private void UnMuteAll()
        {
            MuteMediator.Instance.UnMuteContainer(CircuitGridModel);
        }
        //----------------------------------------------------------------
        public  RelayCommand AmplifyCommand { get; protected set; }
        public RelayCommand ConfigureCommand { get; protected set; }

        internal void ConfigureArray(Window owner, SpeakerCollectionBaseViewModel vm)
        {
            /* Clunky syntax, but since we are using INPC, we need to make sure this element is unselected so changes to its title aren't lost when dialog completes */
            Surface.UnselectAll();
            // Circuit info is copied for each aliased array, or for this model when no alias is
            // found, before the dialog opens.
            var aliases = GetAliasedViewModels();
            if (aliases.Count == 0)
            {
                CircuitGridModel.CopyCircuitInfo();
            }
            else
            {
                foreach (var svm in aliases)
                {
                    // Each alias must be a SpeakerCollectionBaseViewModel for this cast to
                    // succeed.
                    var model = (SpeakerCollectionBaseViewModel)svm;
                    model.CopyCircuitInfo();
                }
            }
            // vm, not this, is handed to the dialog factory.
            var vmConfig = _arrayConfigVMFactory.CreateArrayConfig(owner, vm);

            var result = _windowGovernor.ShowDialog(vmConfig);
            // A null or true result ends here. Only false goes on to reinitialise bandpass
            // associations, on the same set of models that copied their circuit info.
            if (result == null || result == true)
            {
                return;
            }

            if (aliases.Count == 0)
            {
                CircuitGridModel.ReInitializeBandpassAssociations();
                return;
            }
            foreach (var svm in aliases)
            {
                var model = (SpeakerCollectionBaseViewModel)svm;
                model.ReInitializeBandpassAssociations();
            }
        }
        //----------------------------------------------------------------
        public virtual void OnConfigureButtonClicked(object source, EventArgs e)
        {
            // Raises the glow and the name so that bindings pick up what the configure dialog
            // changed.
            NotifyOfPropertyChange(()=>AmplificationErrorEffect);
            NotifyOfPropertyChange(()=>Name);
        }
        //----------------------------------------------------------------
        public bool IsConfigurable
        {
            // False without a model; otherwise true once the model holds at least one item.
            get { return Model == null  ? false: DeviceCount > 0; }
        }
        //----------------------------------------------------------------
        public virtual bool DragOver(UIElement view, DragEventArgs e)
        {
            // Move is the default effect. The loop returns at the first item that came from this
            // view, keeping Move, or that is not a device view, which sets None.
            e.Effects = DragDropEffects.Move;

            if (e.Data.GetData(typeof(DragDropWrapper).ToString()) is DragDropWrapper dropWrapper)
            {
                foreach (var item in dropWrapper.Items)
                {
                    if (Equals(item.SourceElement, view)) return true;
                    if (!(item.SourceElement is IDeviceView))
                    {
                        e.Effects = DragDropEffects.None;
                        return true;
                    }
                }
            }

            // Reached with no wrapper, or when every item is a device view from elsewhere.
            return false; // don't care
        }
        //-------------------------------------------------------------------
        public ushort ColumnCount
        {
            // Counts built stacks, unlike StackCount, which reads the model.
            get {return (ushort) Stacks.Count; }
        }
        //-------------------------------------------------------------------
        public int GetRowCount(int column)
        {
            // Counts built cells, so positions without a key are left out; an out-of-range column
            // gives 0.
            if (column >= 0 && column < Stacks.Count)
            {
                return Stacks[column].Items.Count;
            }
            return 0;

        }
        //-------------------------------------------------------------------
        /// <summary>
        /// The SpeakerArray will never move, the user cannot allow us to utilize the position
        /// we are given.  This property is used to toggle between pixel view and venue surface... 
        /// the array will always be in pixel
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can move; otherwise, <c>false</c>.
        /// </value>
        public bool CanMove
        {
            [DebuggerStepThrough]
            get;
            set;
        }
        //-------------------------------------------------------------------
        public virtual int Height
        {
            // Tallest stack's summed cell heights plus 50 and 200; for example, 400 gives 650.
            // Needs at least one stack.
            [DebuggerStepThrough]
            get {return Stacks.Max(col => col.Items.Sum(cell => cell.Height))+50+200;  }//Defined +50 is some height for a "shelf"/array frame
        }
        ///-------------------------------------------------------------------
        public virtual int Width => (Stacks.Count * Stacks[0].Items[0].Width);
        //-------------------------------------------------------------------
        public Size Size => new Size(RectangleBounds.Width * 2, RectangleBounds.Height * 2);
        //----------------------------------------------------------------
        //----------------------------------------------------------------
        //----------------------------------------------------------------

        public void Handle(CollectionNameChangedEvent message)
        {
            // Only an array whose current name matches OldName takes NewName, and Name must not be
            // null for Equals.
            if( message != null && Name.Equals(message.OldName))
            {
                Name = message.NewName;
                NotifyOfPropertyChange(() => NameLabel);
            }
        }
        //-------------------------------------------------------------------

        public void Handle(PMAmplifyEvent message)
        {
            if (message == null)
            {
                return;
            }

            // Only the Amplified and NonAmplified states refresh the glow and make WPF requery
            // CanExecute, so command buttons update their enabled state.
            if (message.State == AmplificationState.Amplified || message.State == AmplificationState.NonAmplified)
            {
                NotifyOfPropertyChange(() => AmplificationErrorEffect);
                // This needs to be done for the buttons to re-highlight
                
                   CommandManager.InvalidateRequerySuggested();
               
            }

        }

    }
}
