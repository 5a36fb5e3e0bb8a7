using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using TELTANEX.VALRIBEX.Storage;
using System.Windows.Controls;
using Foundation.Interfaces;
using Utilities;
using Utilities.ViewModels;
using Foundation;
using System.Collections.ObjectModel;
using TELTANEX.VALRIBEX.Controls;
using Foundation.Interfaces.Controls;
using AccessControl;


namespace ControlPanels
{
    /// <summary>
    /// This model is used by the UI to represent a ControlPanels Item
    /// </summary>

    public class ContainerPanelViewModel : ContainerViewModel, IContainerPanelViewModel, IUpdatePanel, IHandle<ISessionChangedMessage>, ICategoryWithACPermission, IAlignable<Point>
    {

        #region Private Field Declarations

        /// <summary>
        /// <para> list of master panels that were launched at the time of closing all master.</para>
        /// </summary>
        private List<string> _launchedPanels = new List<string>();

        /// <summary>
        /// List of master panel types
        /// </summary>
        private IList<IMasterControlPanelType> _masterControlPanelTypes;

        /// <summary>
        /// collection of Master Control Panels
        /// </summary>
        private Dictionary<string, IMasterControlPanelType> _masterControlPanels;

        /// <summary>
        /// The collection of master panels
        /// </summary>
        protected Dictionary<string, IPanelAssignmentModel> _autoPanelCollection;

        /// <summary>
        /// A Disposable view, one whose creation causes some kind of registration (i.e. with an event aggregator).
        /// This vm's Dispose function will cause to be disposed so we don't have to worry about anyone resubscribing
        /// during a dispose cycle. The Venue Model, also a ViewModel, it will dispose itself (since it is a member of
        /// that group).
        /// </summary>
        private IDisposable _attachedView;

        /// <summary>
        /// Factory to create the associate panels class
        /// </summary>
        private readonly IContainerPanelFactory _containerPanelFactory;

        /// <summary>
        /// The associate panel class that is passed to the property editor
        /// </summary>
        private IAssociatePanels _associatePanels;

        /// <summary>
        /// The container panel model
        /// </summary>
        protected readonly IContainerPanelModel _containerModel;
        
        /// <summary>
        /// Persists the information necessary for the master panel gallery controller
        /// </summary>
        protected readonly IMasterPanelGalleryViewModel _masterPanelGalleryViewModel;

        /// <summary>
        /// Master panel presenter
        /// </summary>
        protected MasterPanelPresenter _masterPanelPresenter;

        /// <summary>
        /// List of container panels property categories to set AccessControlPermission
        /// </summary>
        private List<string> _accessControlPropertyCategories;

        /// <summary>
        /// Holds device or multiple device flag
        /// </summary>
        private bool _isDevicesAdded;

        /// <summary>
        /// Temporary List of Device View Model to hold the collection of device added or removed from room
        /// </summary>
        private List<IVenueElementKey> _tempDeviceViewModels = new List<IVenueElementKey>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerPanelViewModel"/> class.
        /// </summary>
        public ContainerPanelViewModel(INodeCollection model, ISurface parent, IVenueModel venueModel, IVenueViewModelFactory viewModelFactory, IEventAggregator events, IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory stateMachineViewModelFactory, IMasterPanelGalleryViewModel masterPanelGalleryViewModel, IWindowGovernor windowGovernor, IDeviceCount numericPad, IContainerPanelFactory containerPanelFactory, INodeAggregator ncm, ProductInfoCollection prodInfo, IDiscoveryManager dm)
            : base(model, parent, venueModel, viewModelFactory, events, ioCardDialogFactory, stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory, windowGovernor, numericPad, ncm, prodInfo, dm)
        {
            // Only assigned when a gallery is supplied. RelaunchPanel calls it without a null
            // check, so a null gallery surfaces there, on the first queued relaunch.
            if (masterPanelGalleryViewModel != null)
            {
                _masterPanelGalleryViewModel = masterPanelGalleryViewModel;
            }

            _masterPanelPresenter = MasterPanelPresenter.Instance;
            _containerPanelFactory = containerPanelFactory;
            // The factory is used here before any null check, so a null containerPanelFactory
            // fails construction. Dispose hands the same instance back through Release.
            _associatePanels = _containerPanelFactory.CreateAssociatePanel(this);
            _masterControlPanels = new Dictionary<string, IMasterControlPanelType>();

            // Null when the model is not an IContainerPanelModel. CollectionChanged then ignores
            // every change, so no auto panels are ever rebuilt for this room.
            _containerModel = model as IContainerPanelModel;

            // Unsubscribing before subscribing keeps the handler attached exactly once, even if
            // Items was already wired to this handler.
            if (Items != null)
            {
                ((ObservableCollection<IVenueObject>)Items).CollectionChanged -= CollectionChanged;
                ((ObservableCollection<IVenueObject>)Items).CollectionChanged += CollectionChanged;
            }

            _events.Subscribe(this);

            if (_containerModel != null)
            {
                _containerModel.AssociatePanels = _associatePanels;
            }

            // Must exist before UpdatePanels runs on the next step, because UpdateAutoPanels only
            // fills the cache when it is non-null.
            this._autoPanelCollection = new Dictionary<string, IPanelAssignmentModel>();

            // Seeds the auto panel cache from whatever auto panels the associate panels already
            // hold, restoring their selection and form ids.
            this.UpdatePanels();
            _accessControlPropertyCategories = new List<string> { TeltaNexStrings.PROPERTY_CATEGORY_PANELS };

            // Going online or offline changes the result of CheckModeConstraints, which gates
            // HasAssociatedDevicePanels.
            _stateMachine.Subscribe(this, Online.Online);
            _stateMachine.Subscribe(this, Online.Offline);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Start);
        } 

        #region IDisposable Members


        public override void Dispose()
        {
            // Setting the list to null after this point means a RelaunchPanel still queued on the
            // idle manager would fail on _launchedPanels.Count.
            if (_launchedPanels != null)
            {
                _launchedPanels.Clear();
                _launchedPanels = null;
            }

            if (_autoPanelCollection != null)
            {
                _autoPanelCollection.Clear();
            }

            if (Items != null)
            {
                ((ObservableCollection<IVenueObject>)Items).CollectionChanged -= CollectionChanged;
            }

            // The instance is released to the factory before it is disposed, and the field is then
            // cleared so a second Dispose skips this block.
            if (_associatePanels != null)
            {
                _containerPanelFactory.Release(_associatePanels);
                _associatePanels.Dispose();
                _associatePanels = null;
            }

            if (_attachedView != null)
            {
                _attachedView.Dispose();
                _attachedView = null;
            }

            // Matches the three subscriptions made in the constructor. Any new mode subscription
            // must be undone here as well.
            _stateMachine.Unsubscribe(this, Online.Online);
            _stateMachine.Unsubscribe(this, Online.Offline);
            _stateMachine.Unsubscribe(this, PMPreShowWorkflow.Start);

            base.Dispose();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width
        {
            get { return (int)this.ActualRectangleBounds.Width; }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height
        {
            get { return (int)this.ActualRectangleBounds.Height; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Utilities.DisallowsMultiSelectionEditing]
        [Category("General")]
        [PropertyOrder(0)]
        [DisplayName("Name")]
        [Description("The name of this item.")]
        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// gets a boolean to determine if the container panel has any device panels associated with it
        /// </summary>
        [Browsable(false)]
        public virtual bool HasAssociatedDevicePanels
        {
            // True only when at least one panel is selected, the state machine is in neither
            // Online nor Offline mode, and access is allowed.
            get { return _associatePanels != null && _associatePanels.SelectedPanelsCount > 0 && CheckModeConstraints() && IsAccessAllowed; }
        }

        /// <summary>
        /// Gets the Available and Associated Panels collection
        /// </summary>
        [Browsable(false)]
        public IEnumerable<IPanelAssignmentModel> AssociatedPanels
        {
            // Unlike most members here, this has no null check on _associatePanels, so reading it
            // after Dispose throws.
            get { return _associatePanels.GetSelectedPanels(); } 
        }

        /// <summary>
        /// Gets or sets the name of the PanelAssignment.
        /// </summary>
        [PropertyOrder(100)]
        [DisplayName("Panel Assignment")]
        [Category("Panels")]
        [Description("Modify the Custom and Master Panels attached to the room")]
        [Editor("Rooms.ViewModels.AssignedPanelsEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public ContainerPanelEditorProperty PanelAssignment
        {
            get
            {
                if (_associatePanels != null)
                {
                    // Any assignment that is not a ContainerPanelEditorProperty is reported as
                    // null to the property grid.
                    var panel = _associatePanels.PanelAssignment as ContainerPanelEditorProperty;
                    if (panel != null)
                    {
                        return panel;
                    }
                }

                return null;
            }

            set
            {
                _associatePanels.PanelAssignment = value;
            }
        }

        /// <summary>
        /// Gets the associate panels to be injected in to property grid
        /// </summary>
        /// <value>
        /// The associate panels.
        /// </value>
        [Browsable(false)]
        public IAssociatePanels AssociatePanels
        {
            get
            {
                return _associatePanels;
            }
        }

        /// <summary>
        /// Gets the window governor
        /// </summary>
        [Browsable(false)]
        public IWindowGovernor WindowGovernor
        {
            get { return _windowGovernor; }
        }

        /// <summary>
        /// Retries list of device viewmodel inside room
        /// </summary>
        [Browsable(false)]
        private List<IDeviceViewModel> ContainerDevices
        {
            get
            {
                if (this.Items == null)
                {
                    return null;
                }

                // A fresh list is built on every read, so callers that read it several times each
                // get their own snapshot.
                return this.Items.OfType<IDeviceViewModel>().ToList();
            }
        }

        /// <summary>
        /// gets or sets IsAccessAllowed
        /// </summary>
        [Browsable(false)]
        public virtual bool IsAccessAllowed { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is current ac user admin.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is current ac user admin; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool IsCurrentACUserAdmin
        {
            // With no session every user counts as admin. With a session, CurrentUser is assumed
            // to be non-null.
            get { return this.Session == null || this.Session.CurrentUser.IsAdmin(); }
        }

        #endregion


        #region IAlignable Implementations

        public int Compare(IAlignable<Point> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints)
        {
            // Right and bottom are reversed comparisons, so BottomUp order sorts in descending X
            // or Y. For example, with X values 10 and 20, TopDown puts 10 first and BottomUp puts
            // 20 first.
            var leftAlignment = Comparer<double>.Default.Compare(Location.X, other.Location.X);
            var rightAlignment = Comparer<double>.Default.Compare(other.Location.X, Location.X);
            var topAlignment = Comparer<double>.Default.Compare(Location.Y, other.Location.Y);
            var bottomAlignment = Comparer<double>.Default.Compare(other.Location.Y, Location.Y);

            // On the horizontal axis X decides and Y only breaks ties. On any other axis only Y is
            // compared.
            if (order == LayoutOrder.TopDown)
            {
                if (axis == LayoutAxis.Horizontal && (leftAlignment != 0))
                {
                    return leftAlignment;
                }

                return topAlignment;
            }

            if (axis == LayoutAxis.Horizontal && (rightAlignment != 0))
            {
                return rightAlignment;
            }

            return bottomAlignment;
        }

        #endregion


        #region Public Methods and Functions

        /// <summary>
        /// Activates the given panel if user resources are available.
        /// </summary>
        /// <param name="panelItem">The panel.</param>
        public void LaunchDevicePanel(IPanelAssignmentModel panelItem)
        {
            // When no user resources are available, the request is dropped silently.
            if (!UserObjectInterop.HaveAvailableUserResources())
            {
                return;
            }

            ActivatePanels(panelItem);
        }
        
        /// <summary>
        /// A combo box with exactly one assignment opens that panel directly. Marking the event
        /// handled stops the drop-down from opening. With zero or several assignments the event
        /// goes through unchanged.
        /// </summary>
        public void ButtonClicked(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(comboBox != null && comboBox.ItemsSource != null)
            {
                var assignments = comboBox.ItemsSource as ICollection<IPanelAssignmentModel>;
                if(assignments != null && assignments.Count == 1)
                {
                    foreach(var panelAssignment in assignments)
                    {
                        this.ActivatePanels(panelAssignment);
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Updates the panels.
        /// </summary>
        public void UpdatePanels()
        {
            this.NotifyOfPropertyChange(() => this.AssociatedPanels);
            this.NotifyOfPropertyChange(() => this.HasAssociatedDevicePanels);
            // Runs after the notifications, so bindings first see the old cache and the auto panel
            // cache is synced afterwards.
            this.UpdateAutoPanels();
        }

        #endregion

        #region Message Handling

        /// <summary>
        /// Reacts to a session change message.
        /// </summary>
        /// <param name="message"></param>
        public override void Handle(ISessionChangedMessage message)
        {
            this.NotifyOfPropertyChange(() => this.HasAssociatedDevicePanels);
        }
        
        /// <summary>
        /// Handles a mode changed message by updating the <see cref="HasAssociatedDevicePanels"/> flag.
        /// </summary>
        /// <param name="message"></param>
        public override void Handle(IModeChangedMessage message)
        {
            this.NotifyOfPropertyChange(() => this.HasAssociatedDevicePanels);
        }
        #endregion


        #region ICategoryWithACPermission Implementation

        /// <summary>
        /// Determines whether the category with is hidden.
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>
        ///   <c>true</c> if [is category name hidden] [the specified category name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCategoryHidden(string categoryName)
        {
            // Only categories in the access control list are hidden, and only from non-admin
            // users.
            bool isHidden = _accessControlPropertyCategories.Contains(categoryName) && !IsCurrentACUserAdmin;
            return isHidden;
        }

        /// <summary>
        /// Determines whether [is category name enabled] [the specified category name].
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>
        ///   <c>true</c> if [is category name enabled] [the specified category name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCategoryEnabled(string categoryName)
        {
            // This is the negation of IsCategoryHidden. For example, an admin gets true for
            // every category, and a non-admin gets true only for categories outside the list.
            bool isEnabled = !_accessControlPropertyCategories.Contains(categoryName) || IsCurrentACUserAdmin;
            return isEnabled;
        }
        #endregion


        #region Protected Methods and Functions

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void OnViewLoaded(object view)
        {
            // Kept so that Dispose can dispose the view along with this model. A view that is not
            // IDisposable stores null.
            _attachedView = view as IDisposable;
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// Adds an auto-generated master panel for the given container and nodes, replacing an existing one of the same name.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="type">Type of the master control panel.</param>
        /// <param name="nodes">The nodes included in the panel.</param>
        /// <param name="showPanelTypeWithName">Whether the panel type name is appended to the panel name.</param>
        /// <param name="formId">The form id to use for the panel.</param>
        /// <returns>The name of the added panel.</returns>
        protected string AddContainerPanel(string containerName, IMasterControlPanelType type, List<INode> nodes, bool showPanelTypeWithName = false, FormId formId = null)
        {
            if (type == null || nodes == null)
            {
                // The empty name means nothing was added. Callers pass this name on to the
                // presenter without checking it.
                return string.Empty;
            }

            List<PanelNode> includedNodes = new List<PanelNode>();
            nodes.ForEach(n => includedNodes.Add(new PanelNode(n.Key)));

            // The naming must stay in step with GetAutoGeneratedName and GetPartialAutoPanelName.
            // For example, room "Lobby" with type "Amp" gives "[Auto]Lobby - Amp".
            string panelName = string.Format("[Auto]{0}", containerName);

            if (showPanelTypeWithName)
            {
                panelName += " - " + type.Name;
            }
            var item = new MasterControlPanelItem(type.AssemblyClassName, type.DllName, panelName, includedNodes, type.PanelGenus);
            item.IsAutoGenerated = true;

            // Actions are suspended while the old panel is removed and the new one added, so the
            // replacement happens as a single step.
            using (new SuspendAction(SuspendAction.SuspendActionType.All))
            {
                if (_masterPanelPresenter.Contains(panelName))
                {
                    _masterPanelPresenter.RemovePanel(panelName);
                }

                _masterPanelPresenter.AddPanel(item, formId);
            }

            IPanelAssignmentModel searchResultPanelAssignmentModel;
            // The cache is keyed by type name, while the presenter uses the full panel name. After
            // each add, the form id the presenter assigned is copied back into the cache.
            _autoPanelCollection.TryGetValue(type.Name, out searchResultPanelAssignmentModel);
            if (searchResultPanelAssignmentModel != null)
            {
                formId = _masterPanelPresenter.GetFormId(panelName);
                searchResultPanelAssignmentModel.PanelFormId = formId;
            }

            return panelName;
        }

        protected string LaunchContainerPanel(string containerName, IMasterControlPanelType type, List<INode> nodes, bool showPanelTypeWithName)
        {
            // A null type makes AddContainerPanel return an empty string, but type.Name is read on
            // the next line, so type must not be null here.
            string panelName = AddContainerPanel(containerName, type, nodes, showPanelTypeWithName);

            IPanelAssignmentModel autoPanelCollection;
            if(_autoPanelCollection.TryGetValue(type.Name, out autoPanelCollection) && autoPanelCollection != null)
            {
                // Pushes the refreshed form id to the auto panel entry with the same name, so the
                // property editor shows the current form.
                foreach (var panelAssignmentModel in this._associatePanels.AutoPanels)
                {
                    if (panelAssignmentModel.Name.Equals(autoPanelCollection.Name))
                    {
                        panelAssignmentModel.PanelFormId = autoPanelCollection.PanelFormId;
                    }
                }
            }

            _masterPanelPresenter.ActivatePanel(panelName);
            return panelName;
        }

        /// <summary>
        /// Method to re-launch master gallery panel
        /// </summary>
        private void RelaunchPanel()
        {
            // Called from the idle queue after room contents change. It rebuilds the auto panel
            // list from the device types now in the room.
            _masterControlPanelTypes = _masterPanelGalleryViewModel.GetMasterControlPanelTypes(this.ContainerDevices);

            if (_masterControlPanelTypes != null && _associatePanels != null)
            {
                // Both lists are rebuilt from scratch. Cached entries keep a panel's earlier
                // selection and form id for a type that is still offered.
                this._associatePanels.AutoPanels.Clear();
                this._masterControlPanels.Clear();

                foreach (var type in _masterControlPanelTypes)
                {
                    _masterControlPanels.Add(type.Name, type);

                    if (!_autoPanelCollection.ContainsKey(type.Name))
                    {
                        this._associatePanels.AutoPanels.Add(new PanelItem(type.Name, null, PanelType.MasterControlPanel, true, null));
                    }
                    else
                    {
                        IPanelAssignmentModel searchResultPanelAssignmentModel = this._autoPanelCollection[type.Name];
                        this._associatePanels.AutoPanels.Add(new PanelItem(searchResultPanelAssignmentModel.Name, null, searchResultPanelAssignmentModel.PanelType,
                                    searchResultPanelAssignmentModel.IsSelected, searchResultPanelAssignmentModel.PanelFormId));
                    }

                    // A saved form id is re-attached only when the room is full. This means the
                    // count of occupied grid cells must equal the number of device view models.
                    int numberOfDevicesCanAccomodate = GetNumberOfDevicesCanAccomodate();
                    if (numberOfDevicesCanAccomodate == this.ContainerDevices.Count)
                    {
                        if (this.ContainerDevices.All(x => x != null))
                        {
                            var autoPanel = _containerModel.ActivePanels;
                            foreach (var item in autoPanel)
                            {
                                if (item.Name.Equals(type.Name) && item.PanelFormId != null)
                                {
                                    var existingFormId = item.PanelFormId; 
                                    this.AddDevicePanel(this.Name, type, this.ContainerDevices, existingFormId);
                                    // Each saved active panel is consumed once, and the loop
                                    // breaks straight away so the collection is not enumerated
                                    // after the removal.
                                    _containerModel.ActivePanels.Remove(item);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Panels that were closed when the change began are reopened with the changed
                // device keys. Both batches are then cleared, so the next change starts fresh.
                if (this._launchedPanels.Count > 0 && this._tempDeviceViewModels.Count > 0)
                {
                    MasterPanelPresenter.Instance.UpdateAndLaunchActivePanelsByName(this._tempDeviceViewModels, this._isDevicesAdded,
                                                                                                _launchedPanels);
                }

                this.UpdatePanels();
                this._tempDeviceViewModels.Clear();
                this._launchedPanels.Clear();
                this._isDevicesAdded = false;
            }
        }

        /// <summary>
        /// Closes all launched panels
        /// </summary>
        private void CloseLaunchedPanels()
        {
            // Runs only for the first change of a batch, while no device keys are pending. That
            // way the panels recorded as open are not overwritten by panels this code has just
            // closed.
            if (this._tempDeviceViewModels.Count == 0 && _masterControlPanelTypes != null && _masterControlPanelTypes.Any())
            {
                this._launchedPanels.Clear();
                foreach (var controlPanelType in _masterControlPanelTypes)
                {
                    var panelName = GetAutoGeneratedName(controlPanelType);
                    if (MasterPanelPresenter.Instance.IsPanelActivated(panelName))
                    {
                        _launchedPanels.Add(panelName);
                        MasterPanelPresenter.Instance.ClosePanels(panelName);
                    }
                }
            }
        }

        /// <summary>
        /// Whenever Container Panel Model's collection is changed, a handler is expected to refresh 
        /// available master panels and adjust Associate panel model accordingly.
        /// </summary>		
        /// <param name="sender"><see cref="ObservableCollection{T}"/></param>
        /// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/></param>
        protected virtual void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes caused by reordering the collection are not treated as devices being added
            // or removed.
            if (_containerModel == null || _containerModel.IsSorting)
            {
                return;
            }

            this.CloseLaunchedPanels();

            IAddressableDevice device = null;

            // Only the first item is inspected. Removals are checked before additions, so a
            // replace counts as a removal, and a Reset carries no items and is ignored.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                device = ConvertObjectToVenueDevice(e.OldItems[0]);
            }
            else if (e.NewItems != null && e.NewItems.Count > 0)
            {
                device = ConvertObjectToVenueDevice(e.NewItems[0]);
                this._isDevicesAdded = true;
            }
            
            if (device != null)
            {
                this._tempDeviceViewModels.Add(device.Key);
                // The relaunch is deferred to idle time, so a burst of changes gathers its keys
                // into _tempDeviceViewModels before the panels are rebuilt.
                IdleMethodManager.Queue(this.RelaunchPanel);
            }
        }

        private bool CheckModeConstraints()
        {
            // Panels count as available only outside both Online and Offline modes.
            return !_stateMachine.IsInMode(Online.Online) && !_stateMachine.IsInMode(Online.Offline);
        }

        /// <summary>
        /// gets a number of devices container can accomodate
        /// </summary>
        /// <returns></returns>
        private int GetNumberOfDevicesCanAccomodate()
        {
            int count = 0;
            var griddedContainer = _containerModel as IGriddedNodeCollection;

            if (griddedContainer != null)
            {
                foreach (var items in griddedContainer.ContainerContents)
                {
                    foreach (var item in items)
                    {
                        // Counts grid cells that hold a keyed item, which is the number of
                        // occupied slots and not the grid size.
                        if (item.Key != null)
                        {
                            ++count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Gets the applicable nodes for devices.
        /// </summary>
        /// <param name="masterControlPanelType">Type of the master control panel.</param>
        /// <param name="containerDevices">The container devices.</param>
        /// <returns></returns>
        private List<INode> GetApplicableNodesForDevices(IMasterControlPanelType masterControlPanelType, List<IDeviceViewModel> containerDevices)
        {
            List<INode> applicableNodesForMasterPanel = new List<INode>();

            if (masterControlPanelType != null)
            {
                foreach (var item in containerDevices)
                {
                    if (item != null)
                    {
                        var device = _venueModel.Find(item.Key) as INode;
                        // A device is included only when the venue model resolves its key to a
                        // node whose class id the panel type supports.
                        if (device != null && masterControlPanelType.SupportedNodes.Contains(device.ClassID))
                        {
                            applicableNodesForMasterPanel.Add(device);
                        }
                    }
                }
            }

            return applicableNodesForMasterPanel;
        }

        /// <summary>
        /// Launches the device panel. This should branch off into the n different types of device panels 
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="masterControlPanelType">Type of the master control panel.</param>
        /// <param name="containerDevices">The container devices.</param>
        /// <param name="formId"></param>
        protected virtual void AddDevicePanel(string containerName, IMasterControlPanelType masterControlPanelType, List<IDeviceViewModel> containerDevices, FormId formId = null)
        {
            if (masterControlPanelType != null)
            {
                List<INode> applicableNodesForMasterPanel = GetApplicableNodesForDevices(masterControlPanelType, containerDevices);
                this.AddContainerPanel(containerName, masterControlPanelType, applicableNodesForMasterPanel, true, formId);
            }
        }

        /// <summary>
        /// Gets the name of the partial auto panel.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        /// <returns></returns>
        protected virtual string GetPartialAutoPanelName(string oldName)
        {
            // Only the room part of an auto panel name is matched. For example, "Lobby" gives
            // "[Auto]Lobby - ".
            return "[Auto]" + oldName + " - ";
        }

        /// <summary>
        /// Does the name change hook.
        /// </summary>
        /// <param name="newName">The new name.</param>
        protected override void DoNameChangeHook(string newName)
        {
            if (!string.IsNullOrWhiteSpace(newName))
            {
                // Name still holds the old value here, because the base hook runs after the panels
                // are renamed.
                RenameMasterControlPanel(Name, newName);
            }

            base.DoNameChangeHook(newName);
        }
        #endregion

        #region Private Methods and Functions

        /// <summary>
        /// Renames the master control panel.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        /// <param name="newName">The new name.</param>
        private void RenameMasterControlPanel(string oldName, string newName)
        {
            string autoOldName = GetPartialAutoPanelName(oldName);
            // Contains matches the prefix anywhere in a panel id. Only the first occurrence in
            // each id is replaced below.
            List<string> updateList = _masterPanelPresenter.PanelModel.PanelIds.FindAll(name => name.Contains(autoOldName));
            if (updateList.Count < 1)
            {
                return;
            }

            foreach (string name in updateList)
            {
                FormId formId = _masterPanelPresenter.PanelModel.GetMasterPanelFormId(name);
                int prefixIndex = name.IndexOf(autoOldName, StringComparison.Ordinal);
                // For example, renaming "Lobby" to "Hall" turns "[Auto]Lobby - Amp" into
                // "[Auto]Hall - Amp".
                string newPanelName = name.Substring(0, prefixIndex) + GetPartialAutoPanelName(newName) + name.Substring(prefixIndex + autoOldName.Length);
                _masterPanelPresenter.RenamePanel(formId, name, newPanelName);
            }
        }

        /// <summary>
        /// checks if a venue object is DeviceViewModel and return IAddressableDevice
        /// </summary>
        /// <param name="venueObject"></param>
        /// <returns></returns>
        private IAddressableDevice ConvertObjectToVenueDevice(object venueObject)
        {
            IDeviceViewModel deviceViewModel = venueObject as IDeviceViewModel;
            if (deviceViewModel != null)
            {
                return deviceViewModel.Model as IAddressableDevice;
            }

            return null;
        }

        /// <summary>
        /// Updates the auto configured panels to restore the last state.
        /// </summary>
        private void UpdateAutoPanels()
        {
            if (_associatePanels != null && _autoPanelCollection != null)
            {
                foreach (var panelAssignmentModel in this._associatePanels.AutoPanels)
                {
                    // The cache is keyed by panel name. Existing entries only have their selection
                    // refreshed, and new entries take their form id from the model's saved active
                    // panels.
                    if (this._autoPanelCollection.ContainsKey(panelAssignmentModel.Name))
                    {
                        IPanelAssignmentModel searchResultPanelAssignmentModel = this._autoPanelCollection[panelAssignmentModel.Name];
                        searchResultPanelAssignmentModel.IsSelected = panelAssignmentModel.IsSelected;
                    }
                    else
                    {
                        FormId panelFormId = GetAutoPanelFormId(panelAssignmentModel.Name);
                        this._autoPanelCollection.Add(panelAssignmentModel.Name, new PanelItem(panelAssignmentModel.Name, null, panelAssignmentModel.PanelType, panelAssignmentModel.IsSelected, panelFormId));

                    }
                }
            }
        }

        /// <summary>
        /// This functions checks through the containers model properties and then gets the autopanel formid property.
        /// </summary>
        /// <param name="panelName">Name of the panel which need to find the formid.</param>
        /// <returns>form id of the autopanel.</returns>
        private FormId GetAutoPanelFormId(string panelName)
        {
            // Returns the first saved active panel whose name matches. If none matches, the result
            // is null.
            var containerModel = _containerModel.ActivePanels;

            foreach (var item in containerModel)
            {
                if (item.Name.Equals(panelName))
                {
                    return item.PanelFormId;
                }
            }

            return null;
            
        }

        /// <summary>
        /// Launches the device panel. This should branch off into the n different types of device panels 
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="masterControlPanelType">Type of the master control panel.</param>
        /// <param name="containerDevices">The container devices.</param>
        private void LaunchDevicePanel(string containerName, IMasterControlPanelType masterControlPanelType, List<IDeviceViewModel> containerDevices)
        {
            if (masterControlPanelType != null)
            {
                List<INode> applicableNodesForMasterPanel = GetApplicableNodesForDevices(masterControlPanelType, containerDevices);
                this.LaunchContainerPanel(containerName, masterControlPanelType, applicableNodesForMasterPanel, true);
            }
        }
                
        /// <summary>
        /// Activates the panels.
        /// </summary>
        /// <param name="panelItem">The panel.</param>
        private void ActivatePanels(IPanelAssignmentModel panelItem)
        {
            switch (panelItem.PanelType)
            {
                case PanelType.MasterControlPanel:
                    // Only types offered by the last relaunch can be opened. Any other name does
                    // nothing.
                    if (this._masterControlPanels.ContainsKey(panelItem.Name))
                    {
                        var selectedPanelType = this._masterControlPanels[panelItem.Name];
                        this.LaunchDevicePanel(this.Name, selectedPanelType, this.ContainerDevices);
                    }
                    break;

                case PanelType.CustomPanel:
                    {
                        FormId formId = CustomPanelModel.Instance.GetCustomPanelFormId(panelItem.Name);
                        CustomPanelsPresenter.Instance.ActivatePanel(formId);
                        break;
                    }

                case PanelType.MasterPanel:
                    FormId masterPanelFormId = MasterControlPanelManager.Instance.GetMasterPanelFormId(panelItem.Name);

                    // The master panel is opened only when the current user has custom panel
                    // access for its form id.
                    if (AccessControlManager.CurrentSession.CurrentUser.CustomPanel.GetCustomPanelAccess(masterPanelFormId.ToString()))
                    {
                        MasterPanelPresenter.Instance.ActivatePanel(panelItem.Name);
                    }
                    break;
            }
        }

        /// <summary>
        /// Produces the same name as AddContainerPanel does when the type name is shown. For
        /// example, room "Lobby" with type "Amp" gives "[Auto]Lobby - Amp".
        /// </summary>
        private string GetAutoGeneratedName(IMasterControlPanelType masterControlPanelType)
        {
            var name = new System.Text.StringBuilder();
            name.Append("[Auto]");
            name.Append($"{Name}");
            name.Append(" - ");
            name.Append($"{masterControlPanelType.Name}");
            return name.ToString();
        }

        #endregion

    }
}
