/*
 * Keeps one child view model per venue item that the container model holds, and keeps that list in
 * step as devices are added, moved in or removed. The constructor registers the view model in
 * UndoableViewModels under its Key before building children, because every add goes through
 * UndoAddDevice, which stores only keys and looks the container up in that dictionary each time it
 * runs or is undone. Drops come in through HandleDragOver and HandleDrop and then
 * MoveOrInsertItems. A product is added through AddProducts, or through the right-click menu,
 * which remembers the product and insert point until an entry is clicked. Dragged devices go
 * through MoveDevices. Multi-step adds and moves set Caretaker.Instance.IsAutoCompositing and
 * clear it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using PMComponents;
using TELTANEX.VALRIBEX.Storage;
using Venue.ViewModels;

namespace Utilities.ViewModels
{
    /// <summary>
    /// The surface view model of a device container (rack, array, speaker collection): it keeps a
    /// view model for each device the container model holds, adds products, discovered devices and
    /// moved devices to the model (with undo), and takes the devices' selection and labels.
    /// Containers of a particular layout derive from it.
    /// </summary>
    public class ContainerViewModel : VenueItemViewModel<INodeCollection>, ICollectionViewModel, IContainerViewModel,
        ISupportChildSelection, ISupportChildLabels, IHaveContextMenu
    {
        /// <summary>
        /// The most devices a container holds.
        /// </summary>
        public const int MAX_DEVICES = 64;

        #region Fields

        /// <summary>
        /// Venue-level operations: creating, moving, finding, re-keying and deleting devices.
        /// UndoAddDevice reaches it through the container it resolves, not through a reference of
        /// its own.
        /// </summary>
        protected readonly IVenueModel _venueModel;
        protected readonly IIOCardDialogFactory _ioCardDialogFactory;
        protected readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        protected readonly INetworkSynchronizationVmFactory _stateMachineViewModelFactory;
        protected readonly IWindowGovernor _windowGovernor;
        /// <summary>
        /// Numeric pad for "Add Multiple". Its MaxCount is set before the dialog is shown, and its
        /// Count is read after the dialog returns.
        /// </summary>
        protected readonly IDeviceCount _numericPadViewModel;
        /// <summary>
        /// May be null. Discovered devices are then added without being matched to the network.
        /// </summary>
        protected readonly INodeAggregator _nodeAggregator;
        protected readonly ProductInfoCollection _prodInfo;
        protected readonly IDiscoveryManager _discoveryManager;
        /// <summary>
        /// Child view models in display order. GetLabelPositions stacks labels by adding up heights
        /// in this order, so insertion order decides where each label sits.
        /// </summary>
        protected readonly BindableCollection<IVenueObject> _items = new BindableCollection<IVenueObject>();

        /// <summary>
        /// Offered when a product is dropped with the right mouse button; its Tag holds the product
        /// and the drop index.
        /// </summary>
        protected ContextMenu _rightClickDragContextMenu;

        /// <summary>
        /// Insert point saved when a right-button drop opens the menu. The menu click comes after
        /// the drop handler has returned, so the point must be kept until then.
        /// </summary>
        private System.Drawing.Point? _rightClickDropIndex;
        /// <summary>
        /// Empty until the view reports its laid-out size. Until then the getter uses
        /// RectangleBounds.
        /// </summary>
        private Rect _actualRectangleBounds;
        private SelectionFocus _selectionFocus = SelectionFocus.Container;

        #endregion

        public ContainerViewModel(INodeCollection model, ISurface parent, IVenueModel venueModel, IVenueViewModelFactory viewModelFactory,
            IEventAggregator events, IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine, IWpfDeviceScreenManager wpfDeviceScreenManager,
            INetworkSynchronizationVmFactory stateMachineViewModelFactory, IWindowGovernor windowGovernor, IDeviceCount numericPad,
            INodeAggregator ncm, ProductInfoCollection prodInfo, IDiscoveryManager dm)
            : base(model, parent, viewModelFactory, events, stateMachine)
        {
            _venueModel = venueModel;
            _ioCardDialogFactory = ioCardDialogFactory;
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            _stateMachineViewModelFactory = stateMachineViewModelFactory;
            _windowGovernor = windowGovernor;
            _numericPadViewModel = numericPad;
            _nodeAggregator = ncm;
            _prodInfo = prodInfo;
            _discoveryManager = dm;

            // Registered before any child is created, because UndoAddDevice finds its container
            // only through this entry. A later view model with the same key overwrites it.
            UndoableViewModels[Key] = this;

            // ToList works on a copy of the collection. Items that are not IVenueItem are skipped.
            // Passing _items.Count appends each child, so children follow the model's order, and a
            // key that already has a view model is not created twice.
            foreach (var item in model.Collection.OfType<IVenueItem>().ToList())
            {
                CheckCreateAndInsertViewModel(item, _items.Count);
            }

            // Built once per view model and reused for every right-button drop.
            BuildRightClickDragContextMenu();
        }

        #region Items

        [Browsable(false)]
        public virtual BindableCollection<IVenueObject> Items
        {
            get { return _items; }
        }

        [Browsable(false)]
        public IEnumerable<IContainerChild> Children
        {
            // Filters Items, so an item that is not IContainerChild is in Items but absent from
            // Children.
            get { return Items.OfType<IContainerChild>(); }
        }

        [Browsable(false)]
        public SelectionFocus SelectionFocus
        {
            get { return _selectionFocus; }
            set
            {
                // No equality check is made, so every set raises the notification, even one that
                // repeats the current value.
                _selectionFocus = value;
                NotifyOfPropertyChange(() => SelectionFocus);
            }
        }

        public void Add(IVenueObject item)
        {
            Insert(item, Items.Count);
        }

        /// <summary>
        /// Takes the view model in as a child of this container, at the index (clamped to the end).
        /// </summary>
        public virtual void Insert(IVenueObject item, int index)
        {
            // Null and already-present items are ignored, so inserting an item a second time
            // neither moves nor duplicates it.
            if (item == null || Items.Contains(item))
                return;

            var child = item as IContainerChild;
            if (child != null)
            {
                // Parent and scale are set before the collection insert, so handlers of the
                // collection change already see the child wired to this container.
                child.Parent = this;
                child.SurfaceScale = SurfaceScale;
            }

            // The index is clamped to the valid range. With 4 items, -3 inserts at 0 and 10
            // inserts at 4, the end.
            Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), item);
            NotifyOfPropertyChange(() => Children);
        }

        public void Remove(IVenueObject item)
        {
            // Remove returns false for an item that is not present, so nothing changes and nothing
            // is notified.
            if (item == null || !Items.Remove(item))
                return;

            var child = item as IContainerChild;
            // Parent is cleared only while it still points here, so a child another container has
            // already taken through Insert keeps its new parent.
            if (child != null && child.Parent == this)
            {
                child.Parent = null;
            }
            NotifyOfPropertyChange(() => Children);
        }

        /// <summary>
        /// Gives the view model of a model item this container holds: the one it has, or a new one
        /// from the factory, inserted at the index.
        /// </summary>
        protected IVenueObject CheckCreateAndInsertViewModel(IVenueItem item, int index)
        {
            // Matched by key, not by reference, so a model item that already has a view model
            // never gets a second one. Items whose view model key is null never match.
            var existing = Items.FirstOrDefault(o => o.Key != null && o.Key.Equals(item.Key));
            if (existing != null)
                return existing;

            // The factory is given the surface (_parent), not this container. A null result
            // inserts nothing, and null is returned.
            var viewModel = _viewModelFactory.Create(item, _parent);
            if (viewModel != null)
            {
                Insert(viewModel, index);
                // Runs after every insert and refreshes all children, because an insert shifts the
                // labels of every child after it.
                UpdateDeviceProperties();
            }
            return viewModel;
        }

        /// <summary>
        /// Takes the view model of the item with the key out of this container and releases it.
        /// </summary>
        protected void RemoveViewModel(IVenueElementKey key)
        {
            var viewModel = Items.FirstOrDefault(o => o.Key != null && o.Key.Equals(key));
            if (viewModel == null)
                return;

            // The surface unselects the view model first. It is then removed, released to the
            // factory and disposed, in that order.
            if (_parent != null)
                _parent.UnselectOnly(viewModel);
            Remove(viewModel);
            _viewModelFactory.Release(viewModel);
            viewModel.Dispose();
            UpdateDeviceProperties();
        }

        /// <summary>
        /// The children take the container's scale and display options, and their labels move.
        /// </summary>
        protected void UpdateDeviceProperties()
        {
            foreach (var item in Items)
            {
                var child = item as IContainerChild;
                if (child != null)
                    child.SurfaceScale = SurfaceScale;
                var device = item as IDeviceViewModel;
                if (device != null)
                    device.DisplayOptionsProxy = DisplayOptions;
                // Each child's Location is re-announced, because a child's position depends on the
                // heights of the children before it.
                item.NotifyOfPropertyChange("Location");
            }
            // The container's bounds follow its children, so they are re-announced after any
            // change to the list.
            NotifyOfPropertyChange(() => RectangleBounds);
            NotifyOfPropertyChange(() => ExtendedRectangleBounds);
        }

        public Point GetLocationOfChild(IContainerChild child)
        {
            var item = child as IVenueObject;
            // A child that is not an IVenueObject cannot be found in Items, so it is given the
            // container's own location.
            if (item == null)
                return Location;
            // Example: Location (100,50), the default zero FrameSize, and two children above it of
            // heights 20 and 30 give (100,100).
            var offset = GetLabelPositions(item);
            return new Point(Location.X + FrameSize.Width + offset.X, Location.Y + FrameSize.Height + offset.Y);
        }

        public virtual ISurfaceObject ItemMatch(string searchTerm, bool matchCase)
        {
            // A null or empty term matches nothing. Otherwise the first direct child whose name
            // contains the term, in Items order, is returned.
            if (string.IsNullOrEmpty(searchTerm))
                return null;
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return Items.FirstOrDefault(o => o.Name != null && o.Name.IndexOf(searchTerm, comparison) >= 0);
        }

        #endregion

        #region Size and labels

        /// <summary>
        /// The border around the children.
        /// </summary>
        [Browsable(false)]
        public virtual Size FrameSize
        {
            get { return new Size(0, 0); }
        }

        /// <summary>
        /// The size the view reports once it is laid out.
        /// </summary>
        [Browsable(false)]
        public Rect ActualRectangleBounds
        {
            // A view that has not reported a size, or has reported a zero size, leaves the
            // computed RectangleBounds in use.
            get { return _actualRectangleBounds.IsEmpty || _actualRectangleBounds.Size == new Size() ? RectangleBounds : _actualRectangleBounds; }
            set
            {
                _actualRectangleBounds = value;
                NotifyOfPropertyChange(() => ActualRectangleBounds);
            }
        }

        [Browsable(false)]
        public virtual double LabelWidth
        {
            get { return 200; }
        }

        [Browsable(false)]
        public virtual double RegionWidth
        {
            get { return LabelWidth; }
        }

        [Browsable(false)]
        public virtual Thickness RegionMargin
        {
            // Insets the label region by the frame: left by the frame width and top by the frame
            // height.
            get { return new Thickness(FrameSize.Width, FrameSize.Height, 0, 0); }
        }

        /// <summary>
        /// Where the child's label stands, from the container's top left: children are listed one
        /// under another.
        /// </summary>
        public virtual Point GetLabelPositions(ISurfaceObject child)
        {
            // Adds up the heights of the children before the given one. Heights 20, 30 and 40 put
            // the third child at (0,50). A child not in Items gets the total height, which places
            // it below the last child.
            double y = 0;
            foreach (var item in Items)
            {
                if (item.Equals(child))
                    break;
                y += item.RectangleBounds.Height;
            }
            return new Point(0, y);
        }

        [Browsable(false)]
        public virtual Vector SuggestedRackOffset
        {
            // Places the next container directly to the right of this one, one full width along.
            get { return new Vector(RectangleBounds.Width, 0); }
        }

        #endregion

        #region Adding

        /// <summary>
        /// Whether the device was made for this kind of container.
        /// </summary>
        protected virtual bool ContainerTypeAllowed(IDeviceViewModel device)
        {
            // Exact match: a device made for another container type is refused even when there is
            // space.
            return device.ContainerType == ContainerType;
        }

        /// <summary>
        /// Devices are matched to the network (rather than designed) in this mode.
        /// </summary>
        protected virtual bool IsMatchDevicesMode
        {
            get { return _stateMachine.IsInMode(TeltaNexApplication.ONLINE_WORKFLOW); }
        }

        protected virtual int GetMaxDevicesCount()
        {
            return MAX_DEVICES;
        }

        protected virtual int GetAcceptableCount()
        {
            // Counts every view model in Items against the limit. With 60 items and a limit of 64
            // this gives 4. Once the container is full it is zero or less, so
            // DoesContainerHaveSpace(1) is false.
            return GetMaxDevicesCount() - Items.Count;
        }

        public virtual bool DoesContainerHaveSpace(int numberOfDevicesBeingAdded)
        {
            return numberOfDevicesBeingAdded <= GetAcceptableCount();
        }

        public virtual bool CanAdd(List<IVenueObject> items)
        {
            // Items already in this container pass CanAdd and take up no space. Moving 3 items of
            // which one is already here needs 2 free slots. An empty list passes while the
            // container is not over its limit.
            return items != null && items.TrueForAll(CanAdd) && DoesContainerHaveSpace(items.Count(i => !Items.Contains(i)));
        }

        public virtual bool CanAdd(IVenueObject item)
        {
            var device = item as IDeviceViewModel;
            if (device == null || device.Model == null)
                return false;
            // An item already in the container is accepted even when the container is read-only or
            // full, so a drag inside the container is not refused.
            if (Items.Contains(item))
                return true;
            // The container model's own rule (_model.CanAdd) must also allow the device model.
            return !IsReadOnly && ContainerTypeAllowed(device) && _model.CanAdd(device.Model) && DoesContainerHaveSpace(1);
        }

        public virtual bool CanAdd(IBasicDeviceInfo deviceInfo)
        {
            return deviceInfo != null && !IsReadOnly && deviceInfo.ContainerType == ContainerType && DoesContainerHaveSpace(1);
        }

        public virtual bool CanAdd(QuantityItem<IProductInfo> products)
        {
            // The whole quantity must fit: a quantity of 5 with 3 free slots is refused outright,
            // with no partial add.
            return products != null && products.Data != null && !IsReadOnly
                && products.Data.ContainerType == ContainerType && DoesContainerHaveSpace(products.Quantity);
        }

        /// <summary>
        /// Adds the quantity of the product to the container, each device as its own undo step
        /// (or with none), addresses counting up from the start address when one is given.
        /// </summary>
        public virtual bool AddProducts(QuantityItem<IProductInfo> products, bool needUndo, ref IDeviceCreationSettings creationSettings, System.Drawing.Point? index = null)
        {
            if (!CanAdd(products))
                return false;

            bool added = true;
            for (int i = 0; i < products.Quantity; i++)
            {
                // A start address of 0 means no address is given, and every device gets 0.
                // Otherwise addresses count up, so start 100 with quantity 3 gives 100, 101 and
                // 102.
                ushort address = products.StartNodeAddress == 0 ? (ushort)0 : (ushort)(products.StartNodeAddress + i);
                IVenueDevice device;
                // With undo, each device is its own Caretaker step. Without undo, the command is
                // executed directly and never recorded.
                if (needUndo)
                {
                    device = ExecuteAddDevice(products.Data, index, creationSettings, address);
                }
                else
                {
                    var cmd = new UndoAddDevice(this, products.Data, creationSettings, address);
                    cmd.Execute();
                    device = cmd.DeviceAdded;
                }
                // One failed device makes the result false, but the loop still tries the remaining
                // devices.
                added &= device != null;
            }
            return added;
        }

        /// <summary>
        /// Adds one device of the product as an undo step; gives the device made.
        /// </summary>
        protected virtual IVenueDevice ExecuteAddDevice(IProductInfo productInfo, System.Drawing.Point? index, IDeviceCreationSettings configuration, ushort nodeAddr = 0)
        {
            var cmd = new UndoAddDevice(this, productInfo, configuration, nodeAddr);
            Caretaker.Instance.ExecuteAdd(cmd);
            // DeviceAdded stays null when the command did not execute or its Execute failed.
            return cmd.DeviceAdded;
        }

        /// <summary>
        /// Moves the venue items of the keys into this container.
        /// </summary>
        public virtual bool MoveDevices(IEnumerable<IHaveKey<IVenueElementKey>> items, System.Drawing.Point? index = null)
        {
            if (items == null)
                return false;

            bool moved = false;
            // The flag stays set for the whole loop and is cleared in finally, even if a move
            // throws.
            Caretaker.Instance.IsAutoCompositing = true;
            try
            {
                foreach (var item in items.ToList())
                {
                    // Null entries and keys the container model already holds are skipped, so
                    // dropping a device onto its own container moves nothing.
                    if (item == null || _model.Contains(item.Key))
                        continue;
                    // With no index given, every item gets the same insert point, (0, current
                    // Items.Count).
                    _venueModel.MoveToContainer(item.Key, Key, index ?? new System.Drawing.Point(0, Items.Count));
                    var venueItem = _venueModel.Find(item.Key);
                    // A view model is made only when the venue model really moved the item here.
                    // The result is true if at least one item moved.
                    if (venueItem != null && _model.Contains(item.Key))
                    {
                        CheckCreateAndInsertViewModel(venueItem, Items.Count);
                        moved = true;
                    }
                }
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
            return moved;
        }

        /// <summary>
        /// Adds a venue device for a device found on the network, at its address, and matches the
        /// two keeping the venue's name. The result carries the caller's state through.
        /// </summary>
        public virtual bool AddDiscoveredDevice(System.Drawing.Point? index, bool result, IDiscoveredDeviceModel device)
        {
            // On every early exit the caller's result is returned unchanged. When adding several
            // devices, a later failure therefore does not undo an earlier true.
            if (device == null || device.ProductInfo == null)
                return result;

            var product = new QuantityItem<IProductInfo>(device.ProductInfo) { Quantity = 1, StartNodeAddress = device.Address };
            if (!CanAdd(product))
                return result;

            IDeviceCreationSettings settings = null;
            var discovered = device as IDiscoveredDeviceWithCreationSettings;
            if (discovered != null)
                settings = discovered.MakeDeviceCreationSettings();

            // Added at the discovered device's own address. A device made that is not an
            // IAddressableDevice also returns the incoming result, with no matching done.
            var added = ExecuteAddDevice(device.ProductInfo, index, settings, device.Address) as IAddressableDevice;
            if (added == null)
                return result;

            if (_nodeAggregator != null)
                MatchAddressableDevicePreserveName(_nodeAggregator, added);
            return true;
        }

        /// <summary>
        /// Adds the discovered devices one by one as a single undo step.
        /// </summary>
        protected bool AddMultipleDiscoveredDevices(DragEventArgs e, List<IDiscoveredDeviceModel> devices, System.Drawing.Point index)
        {
            bool result = false;
            // Space for the whole batch is checked before any device is added.
            if (devices.Count == 0 || !DoesContainerHaveSpace(devices.Count))
                return result;

            foreach (var device in devices)
            {
                result = AddDiscoveredDevice(index, result, device);
            }
            // e may be null when the call does not come from a drag.
            if (e != null)
                e.Handled = result;
            return result;
        }

        /// <summary>
        /// Adds a product dragged from the toolbox or a device found on the network, with the
        /// settings the found device gives.
        /// </summary>
        public bool FromToolBox(DragEventArgs e, QuantityItem<IProductInfo> toolboxItem, System.Drawing.Point? index, IDiscoveredDeviceWithCreationSettings discovered)
        {
            if (toolboxItem == null)
                return false;

            // Only a discovered device supplies creation settings. A plain toolbox product is
            // added with null settings.
            IDeviceCreationSettings settings = discovered != null ? discovered.MakeDeviceCreationSettings() : null;
            bool added = AddProducts(toolboxItem, true, ref settings, index);
            // Only the node at the start address, the first device, is looked up and matched.
            // Quantity 3 from 100 matches only the node at 100.
            if (added && toolboxItem.StartNodeAddress != 0 && _nodeAggregator != null)
            {
                var node = _nodeAggregator.GetByHiQnetAddress(toolboxItem.StartNodeAddress) as IAddressableDevice;
                if (node != null)
                    MatchAddressableDevicePreserveName(_nodeAggregator, node);
            }
            if (e != null)
                e.Handled = added;
            return added;
        }

        /// <summary>
        /// Matches the venue device with the network device at its address; the venue keeps its
        /// own name for it.
        /// </summary>
        public static void MatchAddressableDevicePreserveName(INodeAggregator nodeAggregator, IAddressableDevice venueNode)
        {
            string name = venueNode.Name;
            // Every question the aggregator asks during matching is answered false. If matching
            // renamed the device anyway, the name it had before is put back.
            nodeAggregator.AddMatchedDevice(venueNode.Address, venueNode, question => false);
            if (venueNode.Name != name)
            {
                nodeAggregator.ChangeElementName(venueNode, name);
            }
        }

        /// <summary>
        /// The devices found on the network that the explorer shows inside the discovered
        /// collection.
        /// </summary>
        public static IEnumerable<IDiscoveredDeviceModel> GetDiscoveredDeviceModelsFromCollectionModel(IDiscoveredCollectionModel collectionModel)
        {
            if (collectionModel == null || collectionModel.Container == null || collectionModel.Container.Children == null)
                return Enumerable.Empty<IDiscoveredDeviceModel>();
            // Takes a snapshot list, so later changes to the explorer's children do not change the
            // result.
            return collectionModel.Container.Children.Select(c => c.Model).OfType<IDiscoveredDeviceModel>().ToList();
        }

        #endregion

        #region Drag and drop

        public virtual void HandleDragOver(DragEventArgs e)
        {
            List<IMovable> movables;
            QuantityItem<IProductInfo> product;
            TeltaNexCommon.GetDragDropInfoForRacks(out movables, out product, e);

            // A product takes precedence over moved items. Products are copied in and devices are
            // moved.
            bool allowed = product != null ? CanAdd(product)
                : movables != null && CanAdd(movables.OfType<IVenueObject>().ToList());
            // A drag carrying neither a product nor movables leaves e untouched, so other handlers
            // can still act on it.
            if (product != null || movables != null)
            {
                e.Effects = allowed ? (product != null ? DragDropEffects.Copy : DragDropEffects.Move) : DragDropEffects.None;
                e.Handled = true;
            }
        }

        public virtual void HandleDrop(DragEventArgs e)
        {
            // Drops already handled (for example by a child) and drops onto a read-only container
            // are ignored.
            if (e.Handled || IsReadOnly)
                return;

            List<IMovable> movables;
            QuantityItem<IProductInfo> product;
            TeltaNexCommon.GetDragDropInfoForRacks(out movables, out product, e);
            var devices = movables != null ? movables.OfType<IVenueObject>() : null;
            // A drop onto the container itself appends at the end.
            MoveOrInsertItems(e, product, devices, new System.Drawing.Point(0, Items.Count));
        }

        /// <summary>
        /// A dropped product is added (with the right mouse button the add menu is offered first);
        /// dropped devices are moved in.
        /// </summary>
        protected void MoveOrInsertItems(DragEventArgs e, QuantityItem<IProductInfo> product, IEnumerable<IVenueObject> devicesBeingDragged, System.Drawing.Point insertPoint)
        {
            if (product != null)
            {
                if (!CanAdd(product))
                    return;

                // With the right button held, nothing is added yet. The product and insert point
                // are kept in the menu's Tag and in _rightClickDropIndex until an entry is
                // clicked.
                if ((e.KeyStates & DragDropKeyStates.RightMouseButton) != 0 && _rightClickDragContextMenu != null)
                {
                    _rightClickDragContextMenu.Tag = product;
                    _rightClickDropIndex = insertPoint;
                    UpdateRightClickContextMenu();
                    _rightClickDragContextMenu.IsOpen = true;
                }
                else
                {
                    // Creation settings come from the IO card dialog factory, or are null when
                    // there is none.
                    IDeviceCreationSettings settings = _ioCardDialogFactory == null ? null : _ioCardDialogFactory.GetDeviceIOCardSettings(product);
                    Caretaker.Instance.IsAutoCompositing = true;
                    try
                    {
                        AddProducts(product, true, ref settings, insertPoint);
                    }
                    finally
                    {
                        Caretaker.Instance.IsAutoCompositing = false;
                    }
                }
                // Marked handled in both branches, including when the menu is only opened.
                e.Handled = true;
            }
            else if (devicesBeingDragged != null)
            {
                var devices = devicesBeingDragged.ToList();
                // Every dragged device must be accepted. A single refused device moves none of
                // them.
                if (devices.Count > 0 && CanAdd(devices))
                {
                    MoveDevices(devices, insertPoint);
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region Right-click drag menu

        private void BuildRightClickDragContextMenu()
        {
            _rightClickDragContextMenu = new ContextMenu();

            // Order matters: UpdateRightClickContextMenu reads Items[0] as the "Add Multiple"
            // entry.
            var addMultiple = new MenuItem { Header = "Add Multiple" };
            addMultiple.Click += (sender, e) => OnAddMultiple();

            var addSingle = new MenuItem { Header = "Add" };
            addSingle.Click += (sender, e) => AddDevicesFromRightClickContextMenu(1);

            _rightClickDragContextMenu.Items.Add(addMultiple);
            _rightClickDragContextMenu.Items.Add(addSingle);
        }

        /// <summary>
        /// Enables the menu's entries before it opens: several devices only while there is room for
        /// more than one.
        /// </summary>
        protected virtual void UpdateRightClickContextMenu()
        {
            var menu = _rightClickDragContextMenu.Items[0] as MenuItem;
            if (menu != null)
            {
                // With only one free slot, "Add Multiple" is disabled and only "Add" stays
                // available.
                menu.IsEnabled = GetAcceptableCount() > 1;
            }
        }

        protected virtual void OnAddMultiple()
        {
            // The pad's input is bounded by the free space. A count of zero or less after the
            // dialog closes adds nothing.
            _numericPadViewModel.MaxCount = GetAcceptableCount();
            _windowGovernor.ShowDialog(_numericPadViewModel);

            AddDevicesFromRightClickContextMenu(_numericPadViewModel.Count);
        }

        protected void AddDevicesFromRightClickContextMenu(int count)
        {
            // The Tag is null after a completed add, so a second click adds nothing.
            var item = _rightClickDragContextMenu == null ? null : _rightClickDragContextMenu.Tag as QuantityItem<IProductInfo>;
            if (item == null || count <= 0)
                return;

            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                // The shared product's quantity is raised only for this add and set back to 1
                // afterwards. No creation settings are passed on this path.
                item.Quantity = count;
                IDeviceCreationSettings settings = null;
                AddProducts(item, true, ref settings, _rightClickDropIndex);
                item.Quantity = 1;
                _rightClickDragContextMenu.Tag = null;
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        #endregion

        #region Selection and scale

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // Selecting the container moves focus to the container. Deselecting leaves the
                // focus as it was.
                base.IsSelected = value;
                if (value)
                    SelectionFocus = SelectionFocus.Container;
            }
        }

        #endregion

        public override void Dispose()
        {
            // Works on a copy because Remove changes Items. Each child is removed, released to the
            // factory and disposed.
            foreach (var item in Items.ToList())
            {
                Remove(item);
                _viewModelFactory.Release(item);
                item.Dispose();
            }

            VenueItemViewModel<INodeCollection> registered;
            // The entry is removed only while it still points to this instance, so a newer view
            // model registered under the same key keeps its entry.
            if (Key != null && UndoableViewModels.TryGetValue(Key, out registered) && registered == this)
                UndoableViewModels.Remove(Key);

            base.Dispose();
        }

        /// <summary>
        /// Adds a device of the product to the container, and takes it out again. The device made
        /// again on redo keeps the key of the first, so later steps still find it.
        /// </summary>
        public class UndoAddDevice : ICommand
        {
            /// <summary>
            /// The command holds keys, not view model references. It resolves the container each
            /// time it executes, so it keeps working after the view model is rebuilt under the same
            /// key.
            /// </summary>
            protected readonly IVenueElementKey _containerKey;
            protected readonly IProductInfo _productInfo;
            protected readonly IDeviceCreationSettings _configuration;
            protected readonly ushort _nodeAddr;
            /// <summary>
            /// Set by the first Execute. Every later Execute and Unexecute works against this key.
            /// </summary>
            private IVenueElementKey _deviceKey;

            public UndoAddDevice(ICollectionViewModel cvm, IProductInfo productInfo, IDeviceCreationSettings configuration, ushort nodeAddr = 0)
            {
                _containerKey = cvm.Key;
                _productInfo = productInfo;
                _configuration = configuration;
                _nodeAddr = nodeAddr;
            }

            /// <summary>
            /// The device the last execution made.
            /// </summary>
            public IVenueDevice DeviceAdded { get; private set; }

            protected ContainerViewModel Container
            {
                get
                {
                    VenueItemViewModel<INodeCollection> viewModel;
                    // Null when no view model is registered under the key, for example after
                    // Dispose. Execute and Unexecute then return false.
                    return UndoableViewModels.TryGetValue(_containerKey, out viewModel) ? viewModel as ContainerViewModel : null;
                }
            }

            public virtual bool Execute()
            {
                var container = Container;
                if (container == null)
                    return false;

                string name = _configuration == null ? null : _configuration.Name;
                var device = container._venueModel.CreateAndInsertDevice(_productInfo, _containerKey, null, _nodeAddr, name, _configuration);
                if (device == null)
                    return false;

                // The first run records the new device's key. On redo the venue model makes a
                // device with a fresh key, which is renamed back to the recorded one. If the
                // device supports IModifyKey it is updated as well, so later commands that stored
                // the old key still find the device.
                if (_deviceKey == null)
                {
                    _deviceKey = device.Key;
                }
                else if (!device.Key.Equals(_deviceKey) && container._venueModel.ChangeElementKey(device.Key, _deviceKey))
                {
                    var modifyKey = device as IModifyKey;
                    if (modifyKey != null)
                        modifyKey.SetKey(_deviceKey);
                }

                DeviceAdded = device;
                // The new device's view model is appended at the end of the container.
                container.CheckCreateAndInsertViewModel(device, container.Items.Count);
                return true;
            }

            public virtual bool Unexecute()
            {
                var container = Container;
                if (container == null || _deviceKey == null)
                    return false;

                // The view model is taken out before the model device is deleted. The result
                // reflects only the model deletion.
                container.RemoveViewModel(_deviceKey);
                DeviceAdded = null;
                return container._venueModel.RemoveAndDeleteDevice(_deviceKey);
            }

            public override string ToString()
            {
                return string.Format("Add {0} to the container.", _productInfo);
            }
        }
    }
}
