/*
 * Presents one rack of devices on a venue surface, wrapping a rack model that the constructor
 * asserts is a PMRackModel, together with a grid view whose rows stand for rack spaces. Devices
 * reach the rack through drag-and-drop, insertion or AddDevice, and each inserted device view
 * model reads its display options through this rack, which takes them from its parent and
 * re-raises change notifications when a display-options message arrives. Child device models are
 * gathered into one container panel whose name and form id are cached here and in the model, so
 * later collection changes can re-add the same panel. The grid helpers keep grid row = space index
 * + 1, shift every element's row when rows are inserted or removed, and reach the grid only
 * through the currently attached view. Model property changes and edit or online mode changes are
 * forwarded as notifications, most visibly for ShowBandpasses.
 */
namespace Venue.ViewModels
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Caliburn.Micro;

    using ControlPanels;

    using EventLog;

    using Foundation;
    using TELTANEX.VALRIBEX.Controls;
    using Foundation.Attributes;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Controls;

    using TELTANEX.VALRIBEX.Storage;

    using PMComponents;
    using PMComponents.Interfaces;
    using PMComponents.Models;
    using PMComponents.ViewModels;
    using PMComponents.Views;


    using Storage.Interfaces;
    using Storage.Models;
    using Storage.RackBuilder;

    using Utilities;
    using Utilities.ViewModels;

    using Venue.Views;

    using AccessControl;

    using Point = System.Drawing.Point;

    /// <summary>
    ///   Manages the rack in the Venue Designer.
    /// </summary>
    public class CustomRackViewModel : RackViewModel, IRackOrSpeakerCollectionViewModel, IDoubleClickAction, IVenueDisplayOptions, ICustomRackViewModel, IPMRackViewModel, IHandle<PMAmplifyEvent>, IHandle<VenueDisplayOptionsMessage>
    {
        /// <summary>
        /// The default width of the virtual rack in Venue.
        /// </summary>
        private const int DefaultRackWidth = 276 * 3;

        /// <summary>
        /// The default width of the virtual device label in Venue.
        /// </summary>
        private const int DefaultDeviceLabelWidth = 160 * 3;

        /// <summary>
        /// The default height of the virtual rack in Venue.
        /// </summary>
        private const int DefaultRackHeight = 127;

        /// <summary>
        /// The default height of the simple rack in Venue.
        /// </summary>
        private const int DefaultSimpleRackHeight = 502;

        /// <summary>
        /// The height of a rack space in Venue.
        /// </summary>
        private const int RackSpaceHeight = 21 * 3;

        /// <summary>
        /// The height of the endcap spaces in Venue.
        /// </summary>
        private const double SpaceHeight = 0;

        /// <summary>
        /// The height of each row.
        /// </summary>
        private const int NameRowHeight = 15 * 3;

        /// <summary>
        /// Accounts for the grid line.
        /// </summary>
        private const int GridOffset = 1;

        /// <summary>
        /// How wide any device name column is.
        /// </summary>
        private const double DeviceLabelWidth = 100 * 3;

        /// <summary>
        /// Name of the container panel last launched or re-added for this rack. It starts empty, is
        /// replaced by LaunchContainerPanel and CollectionChanged, and the Name setter rewrites the
        /// old rack name inside it.
        /// </summary>
        private string _rackPanelName;

        /// <summary>
        /// The model viewed as an IContainerPanelModel; its ContainerPanelId carries the panel's
        /// form id so CollectionChanged can re-add the same panel by id.
        /// </summary>
        private readonly IContainerPanelModel _containerPanelModel;
        /// <summary>
        /// The parent surface when it is a PMVenueViewModel, otherwise null; exposed through
        /// Surface.
        /// </summary>
        private PMVenueViewModel _surface;
        /// <summary>
        /// The view captured in OnViewLoaded, so Handle(PMAmplifyEvent) can refresh its control
        /// canvas later without looking the view up again.
        /// </summary>
        private CustomRackView _view;
        /// <summary>
        /// Set by the first Dispose so later calls neither unhook the model handler a second time
        /// nor call base.Dispose again.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Backing value for ShowDeviceNames; its getter only reports the last value set and does
        /// not read the grid.
        /// </summary>
        private bool _deviceNameIsVisible;

        /// <summary>
        ///   The underlying model.
        /// </summary>
        private PMRackModel _pmmodel
        {
            // The 'as' cast yields null when the model is not a PMRackModel. The constructor
            // asserts that it is, and the members that read through this property depend on that.
            get
            {
                return this._model as PMRackModel;
            }
        }

        /// <summary>
        /// Null when the model does not implement IGriddedNodeCollection; StackCount, GetSlotCount
        /// and TryGetItemPosition all go through it.
        /// </summary>
        private IGriddedNodeCollection GriddedModel
        {
            get
            {
                return this.Model as IGriddedNodeCollection;
            }
        }

        /// <summary>
        /// All dependencies pass straight to the base rack view model; this constructor then adds
        /// the rack-specific wiring: the panel model cast, state-machine subscriptions, extra menu
        /// items and model change forwarding.
        /// </summary>
        public CustomRackViewModel(
            INodeCollection model,
            ISurface parent,
            IVenueModel venueModel,
            IPMVenueViewModelFactory viewModelFactory,
            IEventAggregator events,
            IIOCardDialogFactory ioCardDialogFactory,
            IStateMachine stateMachine,
            IWpfDeviceScreenManager wpfDeviceScreenManager,
            INetworkSynchronizationVmFactory stateMachineViewModelFactory,
            IMasterPanelGalleryViewModel masterPanelGalleryViewModel,
            IWindowGovernor windowGovernor,
            IDeviceCount numericPad,
            IContainerPanelFactory containerPanelFactory,
            INodeAggregator ncm,
            ProductInfoCollection prodInfo,
            IDiscoveryManager dm)
            : base(
                    model,
                    parent,
                    venueModel,
                    viewModelFactory,
                    events,
                    ioCardDialogFactory,
                    stateMachine,
                    wpfDeviceScreenManager,
                    stateMachineViewModelFactory,
                    masterPanelGalleryViewModel,
                    windowGovernor,
                    numericPad,
                    containerPanelFactory,
                    ncm,
                    prodInfo,
                    dm)
        {
            this._rackPanelName = string.Empty;
            // Taken from the base class's _parent, so it depends on the base constructor having
            // stored the parent first.
            this._surface = this._parent as PMVenueViewModel;
            TelnetLog.Assert(model is PMRackModel);
            // Devices inserted later are pointed at this same object through
            // ApplyDisplayOptionsProxy, so the rack answers display-option questions for itself
            // and its devices alike.
            this.DisplayOptionsProxy = this;

            this._containerPanelModel = model as IContainerPanelModel;

            // Hide Panel Assignment property - this is set via a context menu item
            this.HiddenProperties.Add("PanelAssignment");

            // These subscriptions let mode changes reach Handle(IModeChangedMessage), which
            // re-raises ShowBandpasses; that property depends on both of these modes.
            this._stateMachine.Subscribe(this, PMDeviceMode.EditMode);
            this._stateMachine.Subscribe(this, PMOnlineControl.Online);

            // Needs _parent already set because the override checks whether the parent is an
            // IVenueViewModel before adding the device-file items.
            this.SetupContextMenu();

            // The handler is removed again in Dispose; without that the model would keep this view
            // model reachable through its event.
            this._model.PropertyChanged += this._storageRack_PropertyChanged;
            // Raised once at construction so any binding reads the initial edit or online state.
            this.NotifyOfPropertyChange(() => ShowBandpasses);
        }

        /// <summary>
        /// Idempotent: the _disposed flag makes repeated calls return at once.
        /// </summary>
        public override void Dispose()
        {
            if (this._disposed)
            {
                return;
            }
            this._model.PropertyChanged -= this._storageRack_PropertyChanged;
            this._disposed = true;
            base.Dispose();
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The view is stored before the refresh so the amplification handler can reuse it. A
            // view of another type leaves _view null, and RefreshView then does nothing.
            this._view = view as CustomRackView;
            this.RefreshView(view as CustomRackView);
        }

        /// <summary>
        /// The on rack loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event.
        /// </param>
        public void OnRackLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // Records only the element's rendered size; the rectangle's origin is always (0,
                // 0).
                this.ActualRectangleBounds = new System.Windows.Rect(new System.Windows.Size(fe.ActualWidth, fe.ActualHeight));
            }
        }

        /// <summary>
        /// Three checks run in order and any failure rejects the item: it must be a device view
        /// model, the rack model must accept its underlying model, and the base class's own rules
        /// must pass.
        /// </summary>
        public override bool CanAdd(IVenueObject item)
        {
            var devVM = item as IDeviceViewModel;
            if (devVM == null)
            {
                return false;
            }

            if (!this.Model.CanAdd(devVM.Model))
            {
                return false;
            }

            if (!base.CanAdd(item))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///   Not all devices are allowed to be checked into a rack. For instance,
        ///   a rack proxy may not be checked into a rack.
        /// </summary>
        /// <param name="device"> The device. </param>
        /// <returns> True if the container type is a rack, representing that the device is allowed checked into a rack. </returns>
        protected override bool ContainerTypeAllowed(IDeviceViewModel device)
        {
            // Devices declared for either a full rack or a simple rack may be checked in; every
            // other container type is refused.
            return device.ContainerType == DeviceContainerType.Rack || device.ContainerType == DeviceContainerType.SimpleRack;
        }

        public override void HandleDragOver(DragEventArgs e)
        {
            base.HandleDragOver(e);
            // The base handling runs first; when the drag carries a list of movable items, the
            // parent surface also gets to process the same event.
            List<IMovable> items = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
            if (items != null)
            {
                this._parent.HandleDragOver(e);
            }
        }

        public override void HandleDrop(DragEventArgs e)
        {
            // Dropped item can be quantity item so check both types
            List<IMovable> items = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
            // Moves of existing items belong to the parent surface, so the drop is handed over
            // completely and nothing else here runs.
            if (items != null)
            {
                this._parent.HandleDrop(e);
                return;
            }

            FrameworkElement control = e.OriginalSource as FrameworkElement;
            // A drop without a framework element source, or one already handled elsewhere, is
            // ignored.
            if (control == null || e.Handled)
            {
                return;
            }

            DeviceToolboxItem deviceToolboxItem = e.Data.GetData(typeof(DeviceToolboxItem)) as DeviceToolboxItem;
            IEnumerable<IVenueObject> venueObjects = items != null ? items.OfType<IVenueObject>() : null;

            Point rackIndex = new Point(0, 0);
            // The target position uses X = number of rows and Y = 0, with the same index passed to
            // both drop paths below.
            rackIndex.X = this.Rows.Count();
            TelnetLog.Assert(!e.Handled, "RackViewModel drop event was handled too early.");

            List<object> discoveredList = e.Data.GetData(typeof(List<object>)) as List<object>;
            // Discovered devices are handled only when no toolbox item came with the drop. If that
            // path marks the event handled, the toolbox branch below is skipped.
            if (discoveredList != null && deviceToolboxItem == null && items == null)
            {
                e.Handled = this.HandleMultipleDiscoveredDevicesDropped(discoveredList, rackIndex, e);
            }

            if (!e.Handled && deviceToolboxItem != null)
            {
                // A toolbox item is wrapped as a quantity item so one drop can add ProductQuantity
                // devices of that product at the computed index.
                var prodInfo = new QuantityItem<IProductInfo>(deviceToolboxItem.ProductInfo) { Quantity = deviceToolboxItem.ProductQuantity };
                this.MoveOrInsertItems(e, prodInfo, venueObjects, rackIndex);
            }
        }

        /// <summary>
        ///   Gets or sets the name.
        /// </summary>
        public override string Name 
        {
            get 
            {
                return base.Name;
            }

            set 
            {
                // The cached panel name is kept in step by replacing the old rack name inside it;
                // if the old name is empty or not a substring, the panel name stays unchanged.
                if (!string.IsNullOrEmpty(base.Name))
                {
                    this._rackPanelName = this._rackPanelName.Replace(base.Name, value);
                }
                base.Name = value;
            }
        }

        public bool ShowBandpasses
        {
            get
            {
                // Do not show the bandpasses when the rack holds a rack node.
                if (this._pmmodel.AllNodes.FirstOrDefault(item => item.Category == DeviceCategory.Rack) != null)
                {
                    return false;
                }
                // Outside the rack-node case above, bandpasses show only in edit mode while not
                // online; for example, edit mode plus online gives false.
                return this._stateMachine.IsInMode(PMDeviceMode.EditMode) && !this._stateMachine.IsInMode(PMOnlineControl.Online);
            }
        }

        /// <summary>
        /// Amplification change event 
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void Handle(PMAmplifyEvent message)
        {
            // Only a completed amplification triggers a redraw; null messages and every other
            // state are ignored.
            if (message != null && message.State == AmplificationState.Completed)
            {
                this.RefreshView(this._view);
            }
        }

        public override void Handle(IModeChangedMessage message)
        {
            // Raised before the base handler runs, because ShowBandpasses is computed from the
            // current modes each time it is read.
            this.NotifyOfPropertyChange(() => this.ShowBandpasses);
            base.Handle(message);
        }

        public override void Insert(IVenueObject item, int index)
        {
            base.Insert(item, index);
            // The proxy is set after the base insert, so the inserted device reads display options
            // through this rack from then on.
            this.ApplyDisplayOptionsProxy(item);
        }

        private void ApplyDisplayOptionsProxy(IVenueObject item)
        {
            var deviceVM = item as IDeviceViewModel;
            if (deviceVM != null)
            {
                // Objects that are not device view models are left untouched.
                deviceVM.DisplayOptionsProxy = this;
            }
        }

        #region Display Option Properties

        [Browsable(false)]
        private IVenueDisplayOptions ParentDisplayOptions
        {
            get
            {
                // Null when the parent does not implement IVenueDisplayOptions; each
                // display-option getter below reads through this and depends on it being present.
                return this._parent as IVenueDisplayOptions;
            }
        }

        [Browsable(false)]
        public bool IsDeviceAccessEnabled
        {
            get
            {
                // With no session every device is accessible; with a session, the access-devices
                // GUI function must be allowed.
                return this.Session == null || this.Session.IsAllowedGuiFunction(GuiFunctionIndexes.Funct_2003_AccessDevices);
            }
        }

        [Browsable(false)]
        public bool IsShowingDeviceNames
        {
            get
            {
                // The value always comes from the parent's options; this rack stores no copy of
                // its own.
                return this.ParentDisplayOptions.IsShowingDeviceNames;
            }

            set
            {
                // The assigned value is ignored; the setter only raises a change notification so
                // bindings re-read the parent's value through the getter. The other display-option
                // setters below work the same way.
                this.NotifyOfPropertyChange(() => this.IsShowingDeviceNames);
            }
        }

        [Browsable(false)]
        public bool IsShowingHiQnetAddresses
        {
            get
            {
                return this.ParentDisplayOptions.IsShowingHiQnetAddresses;
            }

            set
            {
                this.NotifyOfPropertyChange(() => this.IsShowingHiQnetAddresses);
            }
        }

        [Browsable(false)]
        public bool IsShowingIPAddresses
        {
            get
            {
                return this.ParentDisplayOptions.IsShowingIPAddresses;
            }

            set
            {
                this.NotifyOfPropertyChange(() => this.IsShowingIPAddresses);
            }
        }

        [Browsable(false)]
        public bool IsShowingContainerNames
        {
            get
            {
                return this.ParentDisplayOptions.IsShowingContainerNames;
            }

            set
            {
                this.NotifyOfPropertyChange(() => this.IsShowingContainerNames);
            }
        }

        [Browsable(false)]
        public bool IsShowingContainerIDs
        {
            get
            {
                return this.ParentDisplayOptions.IsShowingContainerIDs;
            }

            set
            {
                this.NotifyOfPropertyChange(() => this.IsShowingContainerIDs);
            }
        }

        public void Handle(VenueDisplayOptionsMessage message)
        {
            // Each case calls only the matching setter, whose sole effect is a change
            // notification; an option not listed here raises nothing in the switch but still
            // reaches the label notifications below.
            switch (message.OptionChanged)
            {
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IsShowingContainerIDs:
                    this.IsShowingContainerIDs = message.IsShowingContainerIDs;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IsShowingContainerNames:
                    this.IsShowingContainerNames = message.IsShowingContainerNames;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IsShowingDeviceNames:
                    this.IsShowingDeviceNames = message.IsShowingDeviceNames;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IsShowingHiQnetAddresses:
                    this.IsShowingHiQnetAddresses = message.IsShowingHiQnetAddresses;
                    break;
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IsShowingIPAddresses:
                    this.IsShowingIPAddresses = message.IsShowingIPAddresses;
                    break;
            }

            // The VM is not in charge of what happens to the view,
            // just notifying that something has changed.
            this.NotifyOfPropertyChange(() => this.NameLabelVisibility);
            // The row height is derived from NameLabelVisibility, so both are raised together on
            // every message.
            this.NotifyOfPropertyChange(() => this.NameLabelRowHeight);
        }
        #endregion // Display Option Properties 

        /// <summary>
        /// Launch the PIR device panel. 
        /// </summary>
        public void LaunchContainerPanel()
        {
            // Without device access the panel is not opened at all, and nothing is logged.
            if (!this.IsDeviceAccessEnabled)
            {
                return;
            }

            List<INode> childModels = this.GetChildModels();

            // With no child devices there is nothing to put in a panel, and GetProductFormName
            // would fail on an empty list.
            if (childModels.Count == 0)
            {
                return;
            }

            // The form type is chosen from the first child's class id only, so a mixed rack uses
            // the first device's form.
            string productFormName = this.GetProductFormName(childModels);
            try
            {
                // The cached name decides whether a panel is already open; on the first launch it
                // is still empty unless CollectionChanged has already filled it.
                var containerPanelIsAlreadyOpen = this._masterPanelPresenter.IsPanelActivated(this._rackPanelName);
                if (!containerPanelIsAlreadyOpen)
                {
                    // The base method returns the new panel's name, which becomes the cache, so a
                    // second call finds the panel activated and opens nothing.
                    this._rackPanelName =
                        base.LaunchContainerPanel(
                            this.Name,
                            MasterPanelPresenter.Instance.GetTypeFromPanelClass(productFormName),
                            childModels,
                            false);

                    // The form id is written into the model so that CollectionChanged can later
                    // re-add the same panel by id and recover its name.
                    this._containerPanelModel.ContainerPanelId = MasterPanelPresenter.Instance.GetFormId(this._rackPanelName);
                }
            }
            catch (Exception ex)
            {
                // Failures while opening the panel are reported to the exception tracker and both
                // logs, then swallowed; the log entry uses the first child's address, which exists
                // because the list was checked for emptiness above.
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(ex.ToString());
                TeltaNexLog.Log(childModels[0].Address, logType.Error, logCategory.Application, logPriority.Critical, DateTime.Now, "LaunchContainerPanel", ex.ToString());
            }
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get
            {
                // Double-clicking a non-selectable element is never acted on for racks.
                return false;
            }
        }

        protected override bool IsMatchDevicesMode
        {
            get
            {
                return this._stateMachine.IsInMode(PMOnlineControl.MatchDevices);
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
        }

        #region Added from PMContainerPanelViewModel
        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindableCollection<IVenueObject> fromSender = sender as BindableCollection<IVenueObject>;
            // A sender that is not a bindable collection of venue objects, or an empty one, stops
            // processing here, so in those cases even the base handling is skipped.
            if (fromSender == null || fromSender.Count == 0)
            {
                return;
            }

            base.CollectionChanged(sender, e);

            // Only when the model already carries a panel id is that same panel re-added with all
            // current children, and the cached name is refreshed from the presenter.
            if (this._containerPanelModel.ContainerPanelId != null)
            {
                this.AddPanel(this._containerPanelModel.ContainerPanelId);

                this._rackPanelName = MasterPanelPresenter.Instance.GetPanelName(this._containerPanelModel.ContainerPanelId);
            }
        }

        /// <summary>
        /// All arguments are ignored, including formId; AddPanel is called with no id and rebuilds
        /// the panel from every current child.
        /// </summary>
        protected override void AddDevicePanel(
            string containerName,
            IMasterControlPanelType masterControlPanelType,
            List<IDeviceViewModel> containerDevices,
            FormId formId = null)
        {
            // Don't add panels for each rack that is inserted, the panel is added when all the racks are checked in.
            this.AddPanel();
        }

        protected override void SetupContextMenu()
        {
            base.SetupContextMenu();

            // The device-file items are added only when the parent is a venue view model;
            // otherwise the menu keeps just the base entries.
            IVenueViewModel venue = this._parent as IVenueViewModel;
            if (venue != null)
            {
                this._contextMenuItems.Add(new SeparatorViewModel());

                MenuItemViewModel itemVM;

                itemVM = new MenuItemViewModel("Open Device File...");
                // Each command delegates to the venue, and its enabled state follows the venue's
                // CanOpenDeviceFile or CanSaveDeviceFile at the moment it is queried.
                itemVM.Command = new RelayCommand(obj => venue.OpenDeviceFile(), obj => venue.CanOpenDeviceFile);
                this._contextMenuItems.Add(itemVM);

                itemVM = new MenuItemViewModel("Save Device File...");
                itemVM.Command = new RelayCommand(obj => venue.SaveDeviceFile(), obj => venue.CanSaveDeviceFile);
                this._contextMenuItems.Add(itemVM);
            }
        }

        protected override string GetPartialAutoPanelName(string oldName)
        {
            // Adds a fixed prefix; for example, "Rack 1" becomes "[Auto]Rack 1".
            return "[Auto]" + oldName;
        }
        #endregion

        #region RackViewModel

        public override bool DoesContainerHaveSpace(int numberOfDevicesBeingAdded)
        {
            // Counts current items plus those about to be added against the model's maximum; for
            // example, 3 items plus 2 new fits only if MaxSpaces is at least 5.
            return ((ICollection<IVenueObject>)Items).Count + numberOfDevicesBeingAdded <= PMRackModel.MaxSpaces;
        }

        /// <summary>
        /// Add a PIR device panel.
        /// </summary>
        private void AddPanel(FormId formId = null)
        {
            // The panel is added with every current child, and returns early when there are none,
            // matching LaunchContainerPanel.
            List<INode> childModels = this.GetChildModels();
            if (childModels.Count == 0)
            {
                return;
            }

            string productFormName = this.GetProductFormName(childModels);
            // formId is passed through unchanged; null asks for a new panel, while
            // CollectionChanged passes the id stored in the model.
            this.AddContainerPanel(this.Name, MasterPanelPresenter.Instance.GetTypeFromPanelClass(productFormName), childModels, false, formId);

            // The view is refreshed only if one is attached.
            var view = this.GetView(null);
            if (view != null)
            {
                this.RefreshView(view as CustomRackView);
            }
        }

        /// <summary>
        /// The get product form name.
        /// </summary>
        /// <param name="childModels">
        /// The child models.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        private string GetProductFormName(List<INode> childModels)
        {
            // Requires a non-empty list; both callers check the count first. Class id 140 selects
            // the second form name, and every other id selects the first.
            if (!childModels[0].ClassID.Equals((ushort)140))
            {
                return "CrownVRack.VRProductForm";
            }

            return "CrownVRack4.VR4ProductForm";
        }

        /// <summary>
        /// Get a list of device models from device view models.
        /// </summary>
        /// <returns>
        /// The child node models.
        /// </returns>
        private List<INode> GetChildModels()
        {
            // Children that are not device view models are skipped; a device whose model is not an
            // INode adds a null entry rather than being dropped.
            return Children.OfType<IDeviceViewModel>().Select(child => child.Model as INode).ToList();
        }

        private void _storageRack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model's property name is re-raised unchanged, so bindings on same-named
            // view-model properties update; ShowBandpasses is raised too because it depends on the
            // nodes the model holds.
            this.NotifyOfPropertyChange(e.PropertyName);
            this.NotifyOfPropertyChange(() => this.ShowBandpasses);
        }
        #endregion // RackViewModel

        /// <summary>
        /// The rack_ output wiring mode changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event.
        /// </param>
        public void Rack_OutputWiringModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "CircuitingChanged" property on a rack that exists leads to a
            // recalculation; every other property change is ignored.
            if (e.PropertyName == "CircuitingChanged" && this.Rack != null)
            {
                ICircuitableContainerViewModel containerVm = (ICircuitableContainerViewModel)sender;
                if (containerVm != null)
                {
                    // The output wiring mode is derived from the bandpass labels of the sender's
                    // circuit-grid rack template and stored on the rack model.
                    this.Rack.OutputWiringMode = VRackTemplate.GetVRackOutputWiringMode(containerVm.CircuitGridModel.RackTemplate.BandpassLabels.ToArray());
                }
            }
        }

        /// <summary>
        /// Rack double clicked.
        /// </summary>
        /// <param name="e">
        /// The event.
        /// </param>
        public void MouseDoubleClick(MouseButtonEventArgs e)
        {
            // Only a left-button double-click is considered, and a double-click made while any
            // contained device is selected is left to that device.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            var deviceVmSelected = ContainedDeviceVMs.Any(vm => vm.IsSelected);
            if (deviceVmSelected)
            {
                return;
            }
            if (CheckPoint.IsAccessControlEnabled())
            {
                CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.Funct_2003_AccessDevices);
            }
        }

        /// <summary>
        /// Common rack space height.
        /// </summary>
        public int NameLabelRowHeight
        {
            get
            {
                // Follows the label visibility: 45 (15 * 3) when the container name is visible, 0
                // when it is collapsed.
                return this.NameLabelVisibility == Visibility.Visible ? NameRowHeight : 0;
            }
        }

        /// <summary>
        /// Somehow the ShowContainerNames option got out of sync with the actual visibility.
        /// Expose the setting as a property and bind it to the visibility of the container name.
        /// </summary>
        public Visibility NameLabelVisibility
        {
            get
            {
                // Read from the application-wide preferences each time, not from the parent's
                // display options, so it reflects that global setting.
                return (Visibility)(TeltaNexApplication.PMPreferences.ShowContainerNames ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Gets or sets the name label text.
        /// </summary>
        public string NameLabelText
        {
            get; 
            set;
        }

        public CircuitContainer Controls { get; set; }

        public StackPanel MainPanel { get; set; }

        /// <summary>
        /// Border element that highlights the rack when selected.
        /// </summary>
        public Border SelectionBorder { get; set; }

        /// <summary>
        /// Gets or sets the rack grid within the rack itself.
        /// </summary>
        public Grid RackGrid { get; set; }

        /// <summary>
        /// Gets or sets the name label text shown by the view.
        /// </summary>
        private string NameLabelText2
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the circuit container of the view.
        /// </summary>
        private CircuitContainer Controls2
        {
            get
            {
                return this.RackView2.ControlCanvas;
            }
        }

        private Border SelectionBorder2
        {
            get
            {
                return this.RackView2.SelectionBorder;
            }
        }

        private Grid RackGrid2
        {
            get
            {
                return this.RackView2.RackGrid;
            }
        }

        private CustomRackView RackView2
        {
            get
            {
                // Each of these private view accessors looks the view up on every read and
                // dereferences it, so the grid helpers below can only be used while a
                // CustomRackView is attached.
                return this.GetView(null) as CustomRackView;
            }
        }

        public PMVenueViewModel Surface
        {
            get
            {
                return this._surface;
            }
        }

        public bool HasAssociatedBandpass
        {
            get
            { 
                return this._pmmodel.HasAssociatedBandpass;
            }
        }

        public bool HasUnassociatedBandpass
        {
            get 
            { 
                return this._pmmodel.HasUnassociatedBandpass; 
            }
        }

        [DisallowsMultiSelectionEditing]
        [Description("ID of rack")]
        [PropertyOrder(200)]
        public ushort ID
        {
            get 
            {
                return this._pmmodel.ID; 
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets a reference to the rack item in the model.
        /// </summary>
        [Browsable(false)]
        public PMRackModel Rack
        {
            get
            {
                return this._pmmodel;
            }
        }

        [Browsable(false)]
        public int GetNumSpaces(ushort column)
        {
            return this._pmmodel.GetRowCount(column);
        }

        [Browsable(false)]
        public IList<RackBandpass> SelectedBandpasses
        {
            get 
            {
                return this.Rack.GetBandpasses().Cast<RackBandpass>().Where(bp => bp.IsSelected).ToList();
            }
        }

        /// <summary>
        ///   Default width of the rack in Venue.
        /// </summary>
        public int Width
        {
            get
            {
                // A rack with no devices, or with device names turned off in preferences, uses the
                // bare width of 828; otherwise the 480 label width is added, giving 1308.
                if (this._model.AllVenueDevices.Count == 0 || !TeltaNexApplication.PMPreferences.ShowDeviceNames)
                {
                    return DefaultRackWidth;
                }
                return DefaultRackWidth + DefaultDeviceLabelWidth;
            }
        }

        /// <summary>
        ///   Calculated height of the rack from number of rack spaces times the height of each rack space plus the top and bottom rows (they are the size of a space, but won't scale like spaces).
        /// </summary>
        public int Height
        {
            get
            {
                int height = DefaultRackHeight;
                // The first space is included in the base height of 127, and each further space
                // adds 63; for example, 8 spaces give 127 + 63 * 7 = 568. With 0 spaces the result
                // drops to 64.
                return height + (RackSpaceHeight * (this.GetNumSpaces(0) - 1));
            }
        }

        #region Sub-Device methods
        private UIElement GetElementFromGrid(int gridRow, RackColumnType columnType)
        {
            // Linear scan of the grid's children; the first match wins, so a second element in the
            // same cell is never returned.
            foreach (UIElement element in this.RackGrid2.Children)
            {
                // The column is the enum's ordinal: LeftBorder 0, Space 1, RightBorder 2,
                // DeviceAddress 3, DeviceName 4.
                if (Grid.GetRow(element) == gridRow && Grid.GetColumn(element) == (int)columnType)
                {
                    return element;
                }
            }

            return null;
        }

        public IDeviceView GetVenueDeviceFromSpace(int spaceIndex)
        {
            // Space n sits in grid row n + 1 because row 0 is the top endcap; a device appears
            // only when the space's border holds an IDeviceView as its child.
            Border element = GetElementFromGrid((spaceIndex + 1), RackColumnType.Space) as Border;
            if (element == null)
            {
                return null;
            }
            return element.Child as IDeviceView;
        }

        protected Border GetBorderElementFromSpace(int spaceIndex)
        {
            return GetElementFromGrid((spaceIndex + 1), RackColumnType.Space) as Border;
        }

        protected UIElement GetElementFromGridSpace(int spaceIndex)
        {
            return GetElementFromGrid((spaceIndex + 1), RackColumnType.Space);
        }
        #endregion

        public void RemoveLabelCallbacks()
        {
            for (int i = 0; i < this.NumViewSpaces; ++i)
            {
            }
        }

        public int UnboundedSpaceIndexFromPoint(System.Windows.Point pt)
        {
            // Top and bottom rows are the endcaps. Their rendered heights are subtracted, and the
            // rest is split evenly among the view's spaces.
            double topRowHeight = this.RackGrid2.RowDefinitions[0].ActualHeight;
            double bottomRowHeight = this.RackGrid2.RowDefinitions[this.RackGrid2.RowDefinitions.Count - 1].ActualHeight;

            // Points inside the top endcap count as space 0.
            if (pt.Y <= topRowHeight)
            {
                return 0;
            }

            double spaceListActualHeight = (this.RackGrid2.ActualHeight - (topRowHeight + bottomRowHeight));
            double listSpaceHeight = spaceListActualHeight / this.NumViewSpaces;
            // Example: grid height 378, endcaps 63 each, 4 view spaces, so 63 per space; Y = 200
            // gives (200 - 63) / 63 = 2.17, truncated to 2. With no upper clamp, a point in the
            // bottom endcap such as Y = 350 yields 4, one past the last space.
            int spaceIndex = (int)((pt.Y - topRowHeight) / listSpaceHeight);
            return spaceIndex;
        }

        private void UpdateCollisionDialog()
        {
        }

        public int SpaceIndexFromPoint(System.Windows.Point pt)
        {
            double topRowHeight = this.RackGrid2.RowDefinitions[0].ActualHeight;
            double bottomRowHeight = this.RackGrid2.RowDefinitions[this.RackGrid2.RowDefinitions.Count - 1].ActualHeight;

            if (pt.Y <= topRowHeight)
            {
                return 0;
            }

            // Unlike the unbounded version, a point in the bottom endcap is clamped to the model's
            // last space, GetNumSpaces(0) - 1.
            if (pt.Y >= this.RackGrid2.ActualHeight - bottomRowHeight)
            {
                return this.GetNumSpaces(0) - 1;
            }

            double spaceListActualHeight = (this.RackGrid2.ActualHeight - (topRowHeight + bottomRowHeight));
            double listSpaceHeight = spaceListActualHeight / this.NumViewSpaces;
            int spaceIndex = (int)((pt.Y - topRowHeight) / listSpaceHeight);
            return spaceIndex;
        }

        public void AddVenueDeviceAtSpace(IDeviceView venueDevice, int spaceIndex)
        {
            Border child = this.GetBorderElementFromSpace(spaceIndex);
        }

        #region Space Methods
        /// <summary>
        ///   Gets the number of spaces already represented in the view. This will generally
        ///   be less than the total number of spaces because the entire model may not be
        ///   built.
        /// </summary>
        protected int NumViewSpaces
        {
            get
            {
                // -3 for the two header rows and the one footer row.
                return this.RackGrid2.RowDefinitions.Count - 3;
            }
        }

        /// <summary>
        ///   Adds spaces to the view's rack until the view has as many as the model.
        /// </summary>
        protected void AddMissingViewSpaces()
        {
            // The model count is read once, but each insert lands at the current view count, so
            // spaces are appended in order; for example, 2 view spaces and 5 model spaces insert
            // at indices 2, 3 and 4.
            int numViewSpaces = this.NumViewSpaces;
            int numModelSpaces = this.GetNumSpaces(0);
            for (int i = numViewSpaces; i < numModelSpaces; ++i)
            {
                this.InsertSpaceInGrid(this.NumViewSpaces);
            }
        }

        /// <summary>
        ///   Sets the visual parameters of the row without setting the contained device.
        ///   These are separated because it is sometimes useful to set the bounds for a
        ///   space without adding a dependence on the device.
        /// </summary>
        /// <param name="spaceIndex"> The space index. </param>
        protected void InitializeRowForSpace(int spaceIndex)
        {
            // After the row's column elements, the side borders are re-stretched and the selection
            // border is made to span all rows, so both cover the new row.
            this.InitializeColumnElementAtSpace(spaceIndex, RackColumnType.Space);
            this.InitializeColumnElementAtSpace(spaceIndex, RackColumnType.DeviceAddress);
            this.InitializeColumnElementAtSpace(spaceIndex, RackColumnType.DeviceName);
            this.AdjustBorderElements();
            Grid.SetRowSpan(this.SelectionBorder2, this.RackGrid2.RowDefinitions.Count);
        }

        private void AdjustBorderElements()
        {
            this.StretchBorderElement(RackColumnType.LeftBorder);
            this.StretchBorderElement(RackColumnType.RightBorder);
        }

        /// <summary>
        /// Only the left and right border columns are handled; any other column type does nothing.
        /// </summary>
        private void StretchBorderElement(RackColumnType columnType)
        {
            switch (columnType)
            {
                case RackColumnType.LeftBorder:
                case RackColumnType.RightBorder:
                    int i = 1;
                    UIElement borderElement = this.GetElementFromGrid(i, columnType);
                    // Searches downward from grid row 1 for the border element of the given
                    // column.
                    while (borderElement == null && i < this.RackGrid2.ColumnDefinitions.Count)
                    {
                        borderElement = this.GetElementFromGrid(i++, columnType);
                    }
                    if (borderElement != null)
                    {
                        // The border is pinned to the first space row and stretched over every
                        // view space. With no view spaces the span is left as it was, because a
                        // span of 0 is not allowed in WPF.
                        Grid.SetRow(borderElement, 1);
                        if (this.NumViewSpaces > 0)
                        {
                            Grid.SetRowSpan(borderElement, this.NumViewSpaces);
                        }
                    }

                    break;
            }
        }

        private void InitializeColumnElementAtSpace(int spaceIndex, RackColumnType columnType)
        {
            UIElement element = null;
            if (element != null)
            {
                this.RackGrid2.Children.Add(element);
                Grid.SetRow(element, spaceIndex + 1);
                Grid.SetColumn(element, (int)columnType);
            }
        }

        /// <summary>
        ///   Increment all row indices that will be made invalid by adding a row. This prepares the grid for such an addition.
        /// </summary>
        /// <param name="gridRowIndex"> the row in the grid that made index is being added. </param>
        protected void IncrementRowIndices(int gridRowIndex)
        {
            // Walks from the bottom row up to gridRowIndex, moving each row's elements one row
            // down. Going bottom-up means each target row has already been vacated, so a moved
            // element is never picked up and moved a second time.
            int numGridRows = this.RackGrid2.RowDefinitions.Count;
            for (int i = numGridRows - 1; i >= gridRowIndex; i--)
            {
                this.SetColumnIndicesAtRow(i, i + 1);
            }
        }

        /// <summary>
        ///   Decrement all row indices that will be made invalid by removing a row.
        /// </summary>
        /// <param name="gridRowIndex"> the row in the grid that is being removed. </param>
        protected void DecrementRowIndices(int gridRowIndex)
        {
            // Walks top-down from gridRowIndex, moving each row's elements one row up into the row
            // just vacated. The caller must already have removed the elements of the row being
            // dropped, or they would be merged into the row above.
            int numGridRows = this.RackGrid2.RowDefinitions.Count;
            for (int i = gridRowIndex; i < numGridRows; i++)
            {
                this.SetColumnIndicesAtRow(i, i - 1);
            }
        }
        #endregion

        public void RemoveDevice(IDeviceViewModel device)
        {
            int spaceIndex = this.GetSpaceIndex(device);
            if (spaceIndex < 0)
            {
                return;
            }
            Border border = this.GetBorderElementFromSpace(spaceIndex);
            if (border == null)
            {
                return;
            }

            // The space's device border is collapsed to a single row; this also re-initializes any
            // rows a taller device used to cover. Its child is cleared next, then the name and
            // address text.
            this.AdjustRowSpanForSpace(spaceIndex, RackColumnType.Space, 1);

            border.Child = null;

            this.ResetDeviceTextForSpace(spaceIndex);
        }

        public void ReloadRack()
        {
            // The rack's name becomes the label text before the grid is rebuilt.
            this.NameLabelText2 = this.Name;

            List<IDeviceViewModel> addedContainerVMs = new List<IDeviceViewModel>();
            List<IDeviceViewModel> containerVMs = this.GetDeviceVMs(this.Rack);
            foreach (var containerVM in containerVMs)
            {
                addedContainerVMs.Add(containerVM);
                this.RemoveDevice(containerVM);
            }

            // Surplus view spaces are trimmed first and missing ones appended after, so the view
            // ends with as many spaces as column 0 of the model.
            this.RemoveAllViewSpaces();
            this.AddMissingViewSpaces();

            for (int i = 0; i < this.GetNumSpaces(0); ++i)
            {
                Point spotInGrid = new Point(0, i + 1);
                IVenueElementKey key = this._pmmodel.GetKeyAtPosition(0, i);
                var containerVM = containerVMs.FirstOrDefault(x => x.Key == key);
            }
            this.UpdateCollisionDialog();
        }

        /// <summary>
        /// Return the subset of device view models from the model
        /// </summary>
        /// <param name="nodeCollection">The Model of a RackViewModel</param>
        /// <returns>A list of device view models</returns>
        public List<IDeviceViewModel> GetDeviceVMs(NodeCollection nodeCollection)
        {
            // Each venue device key is looked up in the parent; lookups that return something
            // other than a device view model are dropped.
            return nodeCollection.AllVenueDevices.Select(node => this._parent.Find(node.Key)).OfType<IDeviceViewModel>().Select(view => 
                {
                    return view;
                }).ToList();
        }

        public bool IsShowingCollision(int spaceIndex) 
        { 
            Border element = this.GetBorderElementFromSpace(spaceIndex);
            // A TextBlock as the space border's child is what marks a collision; a device view or
            // an empty border does not.
            if (element != null && element.Child is TextBlock)
            {
                return true;
            }
            return false; 
        }

        private void ShowCollisionAtSpace(bool isShown, int spaceIndex)
        {
            Border border = this.GetBorderElementFromSpace(spaceIndex);
            if (border == null)
            {
                return;
            }

            if (isShown)
            {
                return;
            }

            border.Child = null;
        }

        public void ShowCollisionDialog(int spaceIndex)
        {
        }

        protected int GetSpaceIndex(IDeviceViewModel deviceVM)
        {
            for (int i = 0; i < this.NumViewSpaces; ++i)
            {
            }

            return -1;
        }

        /// <summary>
        ///   Moves all the elements in the referenced row to the referenced spaceIndex.
        /// </summary>
        /// <param name="spaceIndex"> The current space index. </param>
        /// <param name="newSpaceIndex"> The space index to which the row should be moved. </param>
        private void SetColumnIndicesAtRow(int spaceIndex, int newSpaceIndex)
        {
            // Every column type is visited so all of a row's elements move together; grid-row
            // numbers are passed in despite the parameter names.
            foreach (RackColumnType rowIndex in System.Enum.GetValues(typeof(RackColumnType)))
            {
                UIElement uIElement = this.GetElementFromGrid(spaceIndex, rowIndex);
                if (uIElement != null)
                {
                    Grid.SetRow(uIElement, newSpaceIndex);
                }
            }
        }

        private bool AdjustRowSpanForSpace(int spaceIndex, RackColumnType columnType, int numRows)
        {
            // The space's element sits in grid row spaceIndex + 1; false means there was no
            // element to resize.
            UIElement element = this.GetElementFromGrid(spaceIndex + 1, columnType);
            if (element == null)
            {
                return false;
            }
            int oldRows = Grid.GetRowSpan(element);
            // Example: a device spanning 3 rows at space 2 shrunk to 1 re-initializes spaces 3 and
            // 4, which it no longer covers.
            Grid.SetRowSpan(element, numRows);

            // Initialize the grid spaces if the row size got smaller than before
            if (numRows < oldRows)
            {
                for (int i = spaceIndex + 1; i < spaceIndex + oldRows; i++)
                {
                    this.InitializeColumnElementAtSpace(i, RackColumnType.Space);
                }
            }

            return true;
        }

        /// <summary>
        ///   Inserts a space into the rack's grid.
        /// </summary>
        /// <param name="spaceIndex"> The space Index. </param>
        private void InsertSpaceInGrid(int spaceIndex)
        {
            // A new row definition is created for the space and placed at grid row spaceIndex + 1.
            RowDefinition rd = new RowDefinition();

            // Row 0 is the top of the rack - this is an endcap.
            int gridRowIndex = spaceIndex + 1;

            // Insert after the bottom row and at the right place.
            if (gridRowIndex > this.RackGrid2.RowDefinitions.Count)
            {
                // When the target row lies past the end, the row is appended instead, since Insert
                // would throw for an index greater than the count.
                this.RackGrid2.RowDefinitions.Add(rd);
            }
            else
            {
                this.RackGrid2.RowDefinitions.Insert(gridRowIndex, rd);
            }

            // Elements at and below the new row are shifted down one row so they keep their
            // spaces.
            this.IncrementRowIndices(gridRowIndex);

            // The new row's elements are set up only after the shift, so they are not shifted
            // themselves.
            this.InitializeRowForSpace(spaceIndex);
        }

        /// <summary>
        ///   Removes the last space from the model.
        /// </summary>
        private void RemoveLastSpaceFromGrid()
        {
            // NumViewSpaces - 1 is the last space; with no view spaces this is -1, and the lookup
            // in RemoveSpaceFromGrid then finds no border and returns.
            this.RemoveSpaceFromGrid(this.NumViewSpaces - 1);
        }

        /// <summary>
        ///   Removes a space from the visual rack.
        /// </summary>
        /// <param name="spaceIndex"> The space index. </param>
        private void RemoveSpaceFromGrid(int spaceIndex)
        {
            // Spaces without a border element are not removed; RemoveAllViewSpaces depends on that
            // to stop.
            Border border = this.GetBorderElementFromSpace(spaceIndex);
            if (border == null)
            {
                return;
            }

            if (spaceIndex == 0)
            {
                // The side borders sit in grid row 1, which space 0 occupies. They are moved to
                // row 2 first so the column sweep below does not delete them; the later shift
                // moves them back to row 1.
                MoveSideBorderElementToNextRow(RackColumnType.LeftBorder);
                MoveSideBorderElementToNextRow(RackColumnType.RightBorder);
            }

            // space 0 is in the second row of the grid
            int gridRowIndex = spaceIndex + 1;
            // Every element in the space's row, in every column, is removed from the grid.
            foreach (RackColumnType columnType in System.Enum.GetValues(typeof(RackColumnType)))
            {
                UIElement element = this.GetElementFromGrid(gridRowIndex, columnType);
                if (element != null)
                {
                    this.RackGrid2.Children.Remove(element);
                }
            }

            this.RackGrid2.RowDefinitions.Remove(this.RackGrid2.RowDefinitions[gridRowIndex]);
            // Removing the row definition first and then shifting keeps later spaces in order; the
            // borders are then re-stretched over the smaller count.
            this.DecrementRowIndices(gridRowIndex);
            this.AdjustBorderElements();

            this.RackView2.Height -= SpaceHeight;
        }

        private void MoveSideBorderElementToNextRow(RackColumnType columnType)
        {
            // Used only while space 0 is being removed, to keep the side borders out of the row
            // that is about to be deleted.
            UIElement element = this.GetElementFromGrid(1, columnType);
            if (element != null)
            {
                Grid.SetRow(element, 2);
            }
        }

        public void ResetDeviceTextForSpace(int spaceIndex)
        {
        }

        protected void SetDeviceTextForSpace(int spaceIndex, IDeviceView venueDevice)
        {
        }

        public virtual void ChangeId(string name)
        {
            long parsedName;
            // Parsing into a long lets out-of-range text fail cleanly. Only 1 to 65534 is passed
            // on, and Readdress applies the same bounds.
            if (long.TryParse(name, out parsedName) && 0 < parsedName && parsedName < 65535)
            {
                this.Readdress((ushort)parsedName);
            }
        }

        protected void RemoveAllViewSpaces()
        {
            int numViewSpaces;
            // Removes from the end until the view has no more spaces than column 0 of the model.
            while (this.NumViewSpaces > this.GetNumSpaces(0))
            {
                numViewSpaces = this.NumViewSpaces;
                this.RemoveLastSpaceFromGrid();
                // If a removal did not reduce the count, for example because the last space has no
                // border element, the loop stops instead of spinning forever.
                if (numViewSpaces == this.NumViewSpaces)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The order of members fixes the grid column numbers that GetElementFromGrid compares
        /// against, so reordering them moves elements to other columns.
        /// </summary>
        private enum RackColumnType
        {
            LeftBorder,
            Space,
            RightBorder,
            DeviceAddress,
            DeviceName,
        }

        /// <summary>
        /// Only the background and grid row and column are copied; the child, row span and other
        /// properties are not.
        /// </summary>
        internal static Border CopyRackSpaceElement(Border original)
        {
            Border returnValue = new Border();
            returnValue.Background = original.Background;
            Grid.SetRow(returnValue, Grid.GetRow(original));
            Grid.SetColumn(returnValue, Grid.GetColumn(original));
            return returnValue;
        }

        [Browsable(false)]
        public PanelContainerType PanelContainerType
        {
            get
            {
                return PanelContainerType.Rack;
            }
        }

        public bool ShowDeviceNames
        {
            set
            {
                // Turning names on widens the selection border to 6 columns, and turning them off
                // narrows it to 4. The name cells of each view space are then shown or collapsed
                // to match.
                this._deviceNameIsVisible = value;
                Visibility visibility;
                if (value)
                {
                    visibility = Visibility.Visible;
                    this.SelectionBorder2.SetValue(Grid.ColumnSpanProperty, 6);
                }
                else
                {
                    visibility = Visibility.Collapsed;
                    this.SelectionBorder2.SetValue(Grid.ColumnSpanProperty, 4);
                }

                this.UpdateDeviceNameVisibilities(visibility);
            }

            get
            {
                return this._deviceNameIsVisible;
            }
        }

        private void UpdateDeviceNameVisibilities(Visibility visibility)
        {
            // Grid rows 1 to NumViewSpaces are exactly the space rows, so the endcaps are never
            // touched.
            for (int row = 1; row <= this.NumViewSpaces; ++row)
            {
                UIElement element = this.GetElementFromGrid(row, RackColumnType.DeviceName);
                if (element != null)
                {
                    element.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Handles the screen effects when the rack is selected.
        /// </summary>
        public void Select()
        {
            bool mouseOverChild = this.Controls2.IsMouseOver;
            bool mouseOverObject = Mouse.DirectlyOver != null;
            // The rack is selected only on a right-button press, or when the pointer is over some
            // element but not over the rack's control canvas, so clicks on contained controls do
            // not select the rack.
            bool mouseOver = !mouseOverChild && mouseOverObject;
            bool rightClick = Mouse.RightButton == MouseButtonState.Pressed;

            if (mouseOver || rightClick)
            {
                this.IsSelected = true;
                // A new solid brush in the shared selection color is applied on each selection;
                // nothing here removes it when the rack is deselected.
                this.SelectionBorder2.Background = new SolidColorBrush(Utilities.Canvases.SelectionCanvas.SelectionColor);
            }
        }

        /// <summary>
        /// Event handler for PreviewMouseLeftButtonDown
        /// </summary>
        public void PreviewMouseLeftButtonDown()
        {
        }

        public bool Contains(IVenueItem item)
        {
            return this._model.Contains(item);
        }

        public bool Readdress(ushort address)
        {
            // Readdressing to the current ID counts as success and changes nothing.
            if (address == this.ID)
            {
                // No change.
                return true;
            }

            // 0 and 65535 are rejected, matching the 1 to 65534 range accepted by ChangeId.
            if (address == 0 || address >= 65535)
            {
                return false;
            }

            // The new ID must not already be taken by another rack, according to the node
            // collection manager.
            if (!NodeCollectionManager.Instance.IsRackIdAvailable(address))
            {
                return false;
            }

            int oldId = this._pmmodel.ID;
            this._pmmodel.ID = address;
            // The property grid is refreshed by name because the ID setter does nothing, so the
            // grid would not otherwise show the new value.
            TeltaNexApplication.PropertyGrid.RefreshProperty(this, "ID");

            return true;
        }

        public void ElementIdChanged(IViewModel viewModel, ushort oldAddress)
        {
        }

        public bool IsAccessAllowedForCurrentUser()
        {
            bool isAllowed = CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.Funct_2011_DevicePanelAccessAndEdit);

            return isAllowed;
        }

        public bool CircuitingChanged
        {
            get { return this._pmmodel.CircuitingChanged; }
        }

        #region Added from PMContainerPanelViewModel

        public bool TryGetItemPosition(IVenueItem itemToFind, ref int column, ref int row, ref int foundPosition)
        {
            // The ref arguments are filled by the gridded model; their values are only meaningful
            // when true is returned.
            return this.GriddedModel.TryGetItemPosition(itemToFind, ref column, ref row, ref foundPosition);
        }

        public List<ICircuit> GetCircuits()
        {
            // Null, not an empty list, when the model is not a rack model.
            if (this._pmmodel == null)
            {
                return null;
            }
            return this._pmmodel.GetCircuits();
        }

        private void Rack_Drop(DragEventArgs e)
        {
            string key;
            bool containsModel = TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, "Foundation.Interfaces.IDiscoveredDeviceModel", "VenueExp", out key);
        }

        /// <summary>
        /// Find any views from this VM and refresh the control canvas.
        /// The control canvas has a refresh method to redraw the racks.
        /// </summary>
        /// <param name="cvv">the current view</param>
        private void RefreshView(CustomRackView cvv)
        {
            // Works on a null view or a view without a control canvas by doing nothing.
            if (cvv != null && cvv.ControlCanvas != null)
            {
                cvv.ControlCanvas.Refresh();
            }
        }

        public ushort StackCount
        {
            get 
            { 
                // The gridded model's column count, and GetSlotCount gives the rows in one column.
                return this.GriddedModel.ColumnCount; 
            }
        }

        public int GetSlotCount(int column)
        {
            return this.GriddedModel.GetRowCount(column);
        }

        public List<IVenueObject> ContainedDeviceVMs
        {
            get
            {
                // Returns a snapshot copy, so callers may enumerate it while the rack's items
                // change; with no items collection it returns an empty list rather than null.
                if (Items == null)
                {
                    return new List<IVenueObject>();
                }

                return this.Items.ToList();
            }
        }

        public void UpdateCircuiting() 
        {
            // Circuiting is recalculated on the whole model by the shared helper, not only for the
            // rack's selected items.
            PMContainerPanelViewModelEx.UpdateCircuiting(this.Model);
        }

        public IPMCircuitModel CircuitModel
        {
            get
            {
                // Null when the model does not implement IPMCircuitModel.
                return this.Model as IPMCircuitModel;
            }
        }
        #endregion

        private static INode GetNodeModel(IDeviceViewModel child)
        {
            return child.Model as INode;
        }

        public IVenueElementKey AddDevice(IProductInfo productInfo, IDeviceCreationSettings _deviceCreationSettings, ushort _nodeAddr, Point _rackIndex)
        {
            // Adding by position needs a gridded model; the device is created at the given rack
            // index with the given settings and node address.
            TelnetLog.Assert(Model is IGriddedNodeCollection);

            var device = ExecuteAddDevice(productInfo, _rackIndex, _deviceCreationSettings, _nodeAddr);
            // Returns the new device's key, or null when no device was created.
            return device == null ? null : device.Key;
        }
    }
}
