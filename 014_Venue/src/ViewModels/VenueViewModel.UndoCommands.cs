namespace Venue.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Venue;

    using Utilities;
    using Utilities.ViewModels;

    /// <summary>
    /// The venueviewmodel is the viewmodel component of the venuesurface, when the venue has a surface.  It can be composited, as can the model.
    /// </summary>
    public partial class VenueViewModel
        : Surface<IVenueObject>,
          IVenueViewModel,
          IHandle<ModelSupportMessage>,
          IHandle<ExplorerItemIsMatchChangedMessage>,
          IHandle<BLURoutedAudioEvent>,
          IHandle<AVBRoutedAudioEvent>,
          IHandle<ExplorerItemNameChangedMessage>,
          IHandle<VenueModelKeyChangedMessage>,
          IHandle<ISessionChangedMessage>,
          IHandle<FileNewEvent>,
          IHandle<LocateStateChangedMessage>,
          IHandle<DeviceAssociationChangedEvent>,
          IHandle<HUBSelectionChangedEvent>,
          IVenueViewModelUndo
    {
        /// <summary>
        /// Determines if the specified x is online.
        /// </summary>
        /// <param name="x">The item to check if it's online.</param>
        /// <returns><c>true</c> if the specified x is online; otherwise, <c>false</c>.</returns>
        private static bool IsOnline(INode x)
        {
            return x.Online;
        }

        /// <summary>Takes away logging the censorship of the status bar.</summary>
        /// <param name="x">The item to not get censorship log changes of.</param>
        private static void DestroyStatusInterlock(INode x)
        {
            x.UpdateEventLogInfoSubscriptionState(false);
        }

        #region UndoHelpers and Undo/Redo code

        /// <summary>
        ///     Undoes adding a device, which consists of building the device from its memento and putting it in the current
        ///     collection.
        /// </summary>
        private class UndoMakeDeviceFromMemento : ICommand, ILoadContrioServer
        {
            /// <summary>    The master view model    . </summary>
            private readonly VenueViewModel _vvm;

            /// <summary>    The memento for the device model being created or deleted    . </summary>
            private readonly INodeMemento _memento;

            /// <summary>    Key of the <see cref="CollectionContainer" />. </summary>
            private readonly IVenueElementKey _containerKey;

            /// <summary>    The venue device    . </summary>
            private IVenueDevice _model;

            /// <summary>    The model's key    . </summary>
            private IVenueElementKey _key;

            /// <summary>    The coordinator at initialization   </summary>
            private IDeserializationCoordinator _coordinator;

            /// <summary>    Whether the view model is being created for the first time. </summary>
            private bool _firstTimeCreateVM = true;

            /// <summary>
            ///     Initializes a new instance of the <see cref="UndoMakeDeviceFromMemento" /> class.
            /// </summary>
            /// <param name="vvm">    The <see cref="VenueViewModel" />  </param>
            /// <param name="memento">    The memento. </param>
            public UndoMakeDeviceFromMemento(VenueViewModel vvm, INodeMemento memento)
            {
                _vvm = vvm;
                _memento = memento;
                _containerKey = memento.ParentKey;

                // Need this to deserialize memento into device
                _memento.Initialize(vvm._nodeAggregator);
                _memento.Initialize(vvm._productFactory);

                // Save off the deserialization environment
                _coordinator = DeserializationGlobalService.Coordinator;
            }

            /// <summary>
            ///     The actual associated <see cref="IVenueDevice" /> model created  (after Execute is called). Normally not
            ///     needed, except in the
            ///     case where a device is removed and another created by the user: therefore on redo we need to retrieve the device
            ///     model that was
            ///     created by the last redo.
            /// </summary>
            /// <value>The model.</value>
            public IVenueDevice Model
            {
                get
                {
                    return _model;
                }
            }

            /// <summary>
            ///     The actual associated <see cref="IVenueObject" /> viewmodel created  (after Execute is called). Normally not
            ///     needed, except in the
            ///     case where a device is removed and another created by the user: therefore on redo we need to retrieve the view
            ///     model that was
            ///     created by the last redo.
            /// </summary>
            /// <value>
            ///     The venue object view model.
            /// </value>
            public IVenueObject VenueObjectViewModel { get; set; }

            /// <summary>Creates and inserts the device.</summary>
            /// <returns>false on an exception</returns>
            public bool Execute()
            {
                try
                {
                    // The coordinator captured at construction is restored for the rebuild, so
                    // each redo deserializes the memento in the same environment as the first run
                    // rather than whatever is current.
                    using (DeserializationGlobalService.SetCoordinator(_coordinator))
                    {
                        // Create the model, but don't create a key for it.
                        _model = (IVenueDevice)_memento.GetState();

                        // The key is captured on the first run and forced onto every later
                        // rebuild, so a redo yields a device with the same key that
                        // earlier-recorded commands and Unexecute look up.
                        if (_key == null)
                        {
                            _key = _model.Key;
                        }
                        else
                        {
                            if (!_key.Equals(_model.Key))
                            {
                                var m = _model as IModifyKey;
                                if (m != null)
                                {
                                    m.SetKey(_key);
                                }
                            }
                        }

                        // Put the device in its container if it has one, otherwise in the current layer.
                        if (_containerKey != null)
                        {
                            _vvm._model.InsertDevice(_model, _containerKey, _model.LocationHint);

                            // A device whose parent is a gridded collection gets no surface view
                            // model, so its container is not also drawn on the surface.
                            if (!(_model.Parent is IGriddedNodeCollection))
                            {
                                // Only show when not a gridded node collection, that way the "display rack" doesn't show up in the surface.
                                this.MakeAndExposeVM();
                            }
                        }
                        else
                        {
                            _vvm._model.InsertDevice(_model, _vvm.LayerKey);
                            this.MakeAndExposeVM();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail("Creating device from NodeMemento failed: " + ex);
                    return false;
                }

                return true;
            }

            /// <summary>
            ///     Makes the view model and display it if it doesn't exist
            /// </summary>
            private void MakeAndExposeVM()
            {
                var vm = _vvm._vmFactory.Create(_model, _vvm);

                // This is if you delete a device and another one is automatically created for the user.  Redo (we'll unexecute then execute) must promote that visual model.
                if (_firstTimeCreateVM)
                {
                    _firstTimeCreateVM = false;
                    VenueObjectViewModel = vm;
                }
                else if (_vvm.Find(vm.Key) == null)
                {
                    // Create with a default location if none is available on the model.
                    _vvm.Add(vm);
                }
            }

            /// <summary>Deletes the device.</summary>
            /// <returns>false on an exception</returns>
            public bool Unexecute()
            {
                try
                {
                    // The view model is unselected before the model is removed, so the selection
                    // never keeps a device that is no longer in the model. A missing view model is
                    // skipped and the model removal still runs.
                    var doomed = _vvm.Find(_key);
                    if (doomed != null)
                    {
                        _vvm.UnselectOnly(doomed);
                    }

                    _vvm._model.Remove(_key);
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail("Removing device failed: " + ex);
                    return false;
                }

                return true;
            }

            /// <summary>
            ///     Returns a <see cref="System.String" /> that represents this instance.
            /// </summary>
            /// <returns>
            ///     A <see cref="System.String" /> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                var sb = string.Format("Create device from memento: {0}", _memento);
                return sb;
            }
        }

        /// <summary>
        ///     Undoes a removal of devices from a venue collection container folder
        /// </summary>
        private class UndoAddDeviceViewModels : ICommand, ILoadContrioServer
        {
            /// <summary>The venue view model</summary>
            private readonly VenueViewModel _vvm;

            /// <summary>The device model keys to restore</summary>
            private readonly IEnumerable<IVenueElementKey> _keys;

            /// <summary>Initializes a new instance of the <see cref="UndoAddDeviceViewModels"/> class.</summary>
            /// <param name="vvm">The venue view model.</param>
            /// <param name="keys">
            ///     The venue element keys of the device models to restore their view-models.
            /// </param>
            public UndoAddDeviceViewModels(VenueViewModel vvm, IEnumerable<IVenueElementKey> keys)
            {
                _vvm = vvm;
                _keys = keys;
            }

            /// <summary>
            ///     Does the Undo of the <see cref="VenueViewModel.RemoveSelectedDevices" />
            /// </summary>
            /// <returns>True if successful.</returns>
            public bool Execute()
            {
                try
                {
                    var items = from key in _keys
                                select _vvm._model.Find(key) into found
                                where found != null
                                select found;

                    // The query is deferred, so this only checks that it is not null; the keys are
                    // looked up when Add enumerates it. Keys not found in the model are dropped.
                    TelnetLog.Assert(items.IsNonNull());

                    // Devices that already have a view model, such as selected ones, yield null
                    // and are filtered out, so the surface gets no duplicates.
                    var models = from model in items
                                 select CreateVMUnlessExists(model) into vm
                                 where vm != null
                                 select vm;

                    _vvm.Add(models);
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail("Adding device view-models failed: " + ex);
                    return false;
                }

                return true;
            }

            /// <summary>Creates the view model unless it already exists because it's selected.</summary>
            /// <param name="item">The item to create the view-model for.</param>
            /// <returns>The new view-model, or null if one already exists.</returns>
            private IVenueObject CreateVMUnlessExists(IVenueItem item)
            {
                var result = _vvm.Find(item.Key);
                if (result == null)
                {
                    result = _vvm._vmFactory.Create(item, _vvm);
                    return result;
                }

                return null;
            }

            /// <summary>
            ///     Undoes readding the devices.
            /// </summary>
            /// <returns>As per interface</returns>
            public bool Unexecute()
            {
                return true;
            }
        }

        /// <summary>
        ///     Undoes a pasting of a device clone, (i.e. the clone must be removed and deleted).
        /// </summary>
        private class UndoCreateAndInsertDevice : ICommand, ILoadContrioServer
        {
            /// <summary>
            ///     The location of the device being added
            ///     in the container.
            /// </summary>
            private readonly System.Drawing.Point _loc;

            /// <summary>
            ///     The product info of the device being added.
            /// </summary>
            private readonly IProductInfo _productInfo;

            /// <summary>
            ///     The device container being added to.
            /// </summary>
            private readonly IVenueElementKey _collectionKey;

            /// <summary>
            ///     The node address of the device being added to the container.
            /// </summary>
            private readonly ushort _nodeAddress;

            /// <summary>
            ///     The model of the venue.
            /// </summary>
            private readonly IVenueModel _venueModel;

            /// <summary>
            ///     The device key.
            /// </summary>
            private IVenueElementKey _deviceKey;

            /// <summary>
            ///     Name of the device.
            /// </summary>
            private string _deviceName;

            /// <summary>Initializes a new instance of the <see cref="UndoCreateAndInsertDevice" /> class.</summary>
            /// <param name="loc">The location to put the device.</param>
            /// <param name="productInfo">Info describing the product.</param>
            /// <param name="collectionKey">The device container key to put the device in.</param>
            /// <param name="nodeAddress">The node address to give the device or 
            /// <see cref="VenueConstants.DefaultNodeId" />.</param>
            /// <param name="deviceName">Name of the device, null or whitespace forces a default name.</param>
            /// <param name="venueModel">The venue model.</param>
            public UndoCreateAndInsertDevice(System.Drawing.Point loc, IProductInfo productInfo, IVenueElementKey collectionKey, ushort nodeAddress, string deviceName, IVenueModel venueModel)
            {
                _loc = loc;
                _productInfo = productInfo;
                _collectionKey = collectionKey;
                _nodeAddress = nodeAddress;
                _venueModel = venueModel;
                _deviceName = deviceName;
            }

            /// <summary>Creates and inserts a device.</summary>
            /// <returns>Success of execution</returns>
            public bool Execute()
            {
                // A null device is reported as failure, and the key is then not captured.
                var dev = _venueModel.CreateAndInsertDevice(_productInfo, _collectionKey, _loc, _nodeAddress, _deviceName);
                if (dev != null)
                {
                    _deviceKey = dev.Key;
                    return true;
                }

                return false;
            }

            /// <summary>Removes and deletes the device.</summary>
            /// <returns>Success of the unexecute action.</returns>
            public bool Unexecute()
            {
                // Uses the key from the last successful Execute; this key is null if Execute never
                // succeeded.
                _venueModel.RemoveAndDeleteDevice(_deviceKey);
                return true;
            }
        }

        /// <summary>
        ///     Class Undo modify collection.
        /// </summary>
        /// <seealso cref="Foundation.IComposite" />
        internal abstract class UndoModifyCollection : IComposite
        {
            /// <summary>  Key of the <see cref="CollectionContainer"/>  </summary>
            protected IVenueElementKey _containerKey;

            /// <summary>  The parent key    </summary>
            protected IVenueElementKey _parentKey;

            /// <summary>Location to place the container onscreen.</summary>
            protected Point _location;

            /// <summary>The vvm</summary>
            protected VenueViewModel _venueViewModel;

            /// <summary>Name of the container</summary>
            protected string _containerName;

            /// <summary>The container type</summary>
            protected DeviceContainerType _containerType;

            protected List<ICommand> _children;

            public UndoModifyCollection(IVenueElementKey containerKey, Point location, VenueViewModel venueViewModel)
            {
                _containerKey = containerKey;
                _location = location;
                _venueViewModel = venueViewModel;

                // Name, type and parent are captured at construction because the collection may be
                // gone by the time the command runs. If the key does not resolve to an
                // INodeCollection they stay at their defaults.
                var container = _venueViewModel._model.Find(containerKey) as INodeCollection;
                if (container != null)
                {
                    _containerName = container.Name;
                    _containerType = container.ContainerType;
                    if (container.Parent != null)
                    {
                        _parentKey = container.Parent.Key;
                    }
                }
            }

            /// <summary>MultipleUndo</summary>
            private static bool _multipleUndo;

            /// <summary>Gets or sets a value indicating whether [multiple undo].</summary>
            /// <value><c>true</c> if [multiple undo]; otherwise, <c>false</c>.</value>
            public static bool MultipleUndo
            {
                get
                {
                    return _multipleUndo;
                }

                set
                {
                    _multipleUndo = value;
                }
            }

            /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
            /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.Append("==== ");
                sb.Append(base.ToString());
                sb.AppendLine(" ====");
                sb.AppendLine("Container: " + _containerKey);
                sb.AppendLine("Location: " + _location);
                if (_children != null)
                {
                    sb.AppendLine("---children start---");
                    for (int i = 0; i < _children.Count; i++)
                    {
                        sb.AppendLine(_children[i].ToString());
                    }

                    sb.AppendLine("---children end---");
                }

                return sb.ToString();
            }

            /// <summary>   Adds a child command   </summary>
            /// <param name="child">    The ICommand to add.    </param>
            public void Add(ICommand child)
            {
                if (_children == null)
                {
                    _children = new List<ICommand>();
                }

                _children.Add(child);
            }

            /// <summary>   Returns true if can   </summary>
            /// <param name="child">    The child to add.    </param>
            /// <returns>   true if it succeeds, false if it fails.   </returns>
            public virtual bool CanAdd(ICommand child)
            {
                // Children are accepted only while the shared MultipleUndo flag is set. It is
                // static, so it applies to every collection undo command at once.
                return MultipleUndo;
            }

            /// <summary>   Removes the child described by item    </summary>
            /// <param name="child">    The child. </param>
            public void Remove(ICommand child)
            {
                if (_children == null)
                {
                    return;
                }

                _children.Remove(child);
            }

            /// <summary>Returns one child at a time</summary>
            /// <param name="i">zero based index of array to get</param>
            /// <returns>Child of the composite</returns>
            public ICommand GetChild(int i)
            {
                if (_children == null)
                {
                    return null;
                }

                // Throws for an index outside 0..Count-1 once children exist; returns null only
                // when none were ever added.
                return _children[i];
            }

            /// <summary>   Number of children in the composite. For leaf nodes, this can be zero.   </summary>
            public int Count
            {
                get
                {
                    if (_children == null)
                    {
                        return 0;
                    }

                    return _children.Count;
                }
            }

            /// <summary>Replaces one element with another in the composite tree.</summary>
            /// <param name="childToBeReplaced">The child to be replaced.</param>
            /// <param name="childToReplaceWith">The child to replace with.</param>
            public void Replace(ICommand childToBeReplaced, ICommand childToReplaceWith)
            {
                if (_children != null && _children.Contains(childToBeReplaced))
                {
                    // Only the first occurrence is replaced; if the child is not present nothing
                    // changes.
                    _children[_children.IndexOf(childToBeReplaced)] = childToReplaceWith;
                }
            }

            /// <summary>
            ///     Performs application-defined tasks associated with freeing, releasing, or resetting
            ///     unmanaged resources.
            /// </summary>
            /// <filterpriority>2</filterpriority>
            public void Dispose()
            {
                // Only children that implement IDisposable are disposed; the list itself is kept.
                if (_children != null)
                {
                    foreach (var child in _children)
                    {
                        var disp = child as IDisposable;
                        if (disp != null)
                        {
                            disp.Dispose();
                        }
                    }
                }
            }

            /// <summary>
            ///     Creates the corresponding collection.
            ///     Gets the temporary key for a collection from the collection (a room for example) if a collection was the container.
            /// </summary>
            protected void CreateCollection()
            {
                // The collection is recreated under its original key, so child commands and the
                // surface can find it by that key.
                this.AddCollection(_containerKey, _containerType);
                
                // Renaming and reparenting happen only when a name was recorded; without a name
                // the collection keeps its default name and stays wherever it was created.
                if (!string.IsNullOrWhiteSpace(_containerName))
                {
                    // Rename it to what it's name was.
                    var collection = _venueViewModel._model.Find(_containerKey) as INodeCollection;
                    TelnetLog.Assert(collection != null);
                    if (collection != null)
                    {
                        collection.Name = _containerName;
                        // The collection is moved only when it landed under a parent other than
                        // the recorded one. A collection with no parent is not moved.
                        if (collection.Parent != null && !collection.Parent.Key.Equals(_parentKey))
                        {
                            _venueViewModel._model.MoveToContainer(_containerKey, _parentKey, _location.ToDrawingPoint());
                        }
                    }
                }
            }

            /// <summary>
            ///     Does leg work to adding a collection
            /// </summary>
            /// <param name="containerKey">The container key.</param>
            /// <param name="containerType">Type of the container.</param>
            protected void AddCollection(IVenueElementKey containerKey, DeviceContainerType containerType)
            {
                // Factory the appropriate kind of collection we need to add
                var containerWrapper = this.FactoryCollection(containerType, containerKey);

                var vm = _venueViewModel._vmFactory.Create(containerWrapper, _venueViewModel);

                _venueViewModel.Add(vm, _location);
            }

            /// <summary>Makes a container for the devices in the room depeding on the type we are trying to undo.</summary>
            /// <param name="type">This is the type to convert to.</param>
            /// <param name="key">The key that what would be set.</param>
            /// <returns>An <see cref="INodeCollection" /> that is the best guess for this type.</returns>
            protected virtual INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key)
            {
                return _venueViewModel._model.CreateAndAdd(type, key, _parentKey);
            }

            /// <summary>Removes the keys from the room.</summary>
            protected virtual void RemoveCollection()
            {
                var venueObject = _venueViewModel.Find(_containerKey);
                if (venueObject != null)
                {
                    _venueViewModel.Remove(venueObject, true, true);
                }
            }
        }

        /// <summary>This undoes the removal of a collection of venue elements</summary>
        internal class UndoAddCollection : UndoModifyCollection, ICommand
        {
            /// <summary>The locations of the empty columns of a gridded container</summary>
            private List<ushort> _emptyColumns;

            /// <summary>Initializes a new instance of the <see cref="UndoAddCollection"/> class.</summary>
            /// <param name="containerKey">The container key.</param>
            /// <param name="location">The location.</param>
            /// <param name="venueViewModel">The venue view model.</param>
            public UndoAddCollection(IVenueElementKey containerKey, Point location, VenueViewModel venueViewModel)
                : base(containerKey, location, venueViewModel)
            {
                // Empty column positions are read from the container while it still exists, so
                // AddEmptyRows can re-insert them after the collection is rebuilt.
                var gridContainer = this.GetContainer();
                if (gridContainer != null)
                {
                    _emptyColumns = gridContainer.GetLocationsOfEmptyColumns();
                }
            }

            /// <summary>Initializes a new instance of the <see cref="UndoAddCollection" /> class.</summary>
            /// <param name="containerKey">The collection container key.</param>
            /// <param name="location">The location to place the container venue item.</param>
            /// <param name="venueViewModel">The venue view model.</param>
            /// <param name="containerName">Name of the container.</param>
            /// <param name="containerType">Type of the container.</param>
            /// <param name="parentKey">The container parent key.</param>
            public UndoAddCollection(IVenueElementKey containerKey, Point location, VenueViewModel venueViewModel, string containerName, DeviceContainerType containerType, IVenueElementKey parentKey)
                : this(containerKey, location, venueViewModel)
            {
                _containerName = containerName;
                _containerType = containerType;
                _parentKey = parentKey;
            }

            /// <summary>Re-inserts the empty columns of a gridded container.</summary>
            private void AddEmptyRows()
            {
                // A null list means the container was not gridded when this command was built. The
                // Count < 0 test is never true, so an empty list just skips the loop.
                if (_emptyColumns == null || _emptyColumns.Count < 0)
                {
                    return;
                }

                var grid = this.GetContainer();
                if (grid != null)
                {
                    foreach (var column in _emptyColumns)
                    {
                        grid.InsertColumn(column);
                    }
                }
            }

            /// <summary>Gets the container.</summary>
            /// <returns>The gridded container, or null if the container is not gridded.</returns>
            private IGriddedNodeCollection GetContainer()
            {
                if (_venueViewModel != null && _venueViewModel._model != null)
                {
                    return _venueViewModel._model.Find(_containerKey) as IGriddedNodeCollection;
                }

                return null;
            }

            /// <summary>
            ///     Does the Undo of the AddCollection of the <see cref="VenueViewModel" />
            /// </summary>
            /// <returns>True if it executes correctly, false if it doesn't</returns>
            public virtual bool Execute()
            {
                this.CreateCollection();
                // Empty columns are re-inserted only after CreateCollection, since GetContainer
                // finds the grid by key and returns null until it exists.
                this.AddEmptyRows();

                // Children run in insertion order after the collection exists, because they may
                // insert into it; Unexecute runs them in reverse before removing the collection.
                if (_children != null)
                {
                    for (int i = 0; i < _children.Count; ++i)
                    {
                        _children[i].Execute();
                    }
                }

                return true;
            }

            /// <summary>Removes the keys from the room.</summary>
            /// <returns>
            ///     True if it executes correctly, false if it doesn't
            /// </returns>
            public virtual bool Unexecute()
            {
                if (_children != null)
                {
                    // Children are undone from last to first so each one sees the state that the
                    // later ones left, and the collection is removed only after its contents.
                    for (int i = _children.Count - 1; i >= 0; --i)
                    {
                        _children[i].Unexecute();
                    }
                }

                this.RemoveCollection();

                return true;
            }
        }

        /// <summary>This undoes the removal of a collection of venue elements</summary>
        internal class UndoRemoveCollection : UndoModifyCollection, ICommand
        {
            /// <summary>Initializes a new instance of the <see cref="UndoRemoveCollection" /> class.</summary>
            /// <param name="containerKey">The container key.</param>
            /// <param name="location">The location to place the added container.</param>
            /// <param name="venueViewModel">The venue view model.</param>
            public UndoRemoveCollection(IVenueElementKey containerKey, Point location, VenueViewModel venueViewModel)
                : base(containerKey, location, venueViewModel)
            {
            }

            /// <summary>Does the Undo of the RemoveCollection of the <see cref="VenueViewModel" /></summary>
            /// <returns>True if it executes correctly, false if it doesn't</returns>
            public virtual bool Execute()
            {
                // Remove collection 
                this.RemoveCollection();

                // Execute any children
                if (_children != null)
                {
                    for (int i = 0; i < _children.Count; ++i)
                    {
                        _children[i].Execute();
                    }
                }

                return true;
            }

            /// <summary>Executes an Undo of the Remove contianer.</summary>
            /// <returns>True if it executes correctly, false if it doesn't</returns>
            public virtual bool Unexecute()
            {
                // Undo children 
                if (_children != null)
                {
                    // Children are undone in reverse before the collection is recreated, matching
                    // the reverse of Execute.
                    for (int i = _children.Count - 1; i >= 0; --i)
                    {
                        _children[i].Unexecute();
                    }
                }

                this.CreateCollection();
                return true;
            }
        }

        /// <summary>Queues the addition of a room</summary>
        internal class UndoAddRoom : UndoAddCollection
        {
            /// <summary>The original memento</summary>
            private readonly IMemento _original;

            /// <summary>The model so that we can get the name always when we are added.  </summary>
            private readonly IRoomModel _model;

            /// <summary>   The node aggregator   </summary>
            private readonly INodeAggregator _nodeAggregator;

            /// <summary>   The layer conductor   </summary>
            private readonly ILayerConductor _layerConductor;

            /// <summary>   State machine for handling venue modes    </summary>
            private readonly IStateMachine _stateMachine;

            /// <summary>Initializes a new instance of the <see cref="UndoAddRoom" /> class.</summary>
            /// <param name="model">The model.</param>
            /// <param name="key">The key to put it in .</param>
            /// <param name="vvm">The venue view model.</param>
            /// <param name="location">The location.</param>
            public UndoAddRoom(IRoomModel model, IVenueElementKey key, VenueViewModel vvm, Point location)
                : base(key, location, vvm)
            {
                // The room is snapshotted when the command is built, so later rebuilds come from
                // this state and not from a room that may have changed since.
                _original = new SerializableMemento();
                _model = model;
                _original.SetState(_model);

                _nodeAggregator = vvm._nodeAggregator;
                _layerConductor = vvm._layerConductor;
                _stateMachine = vvm._stateMachine;
            }

            /// <summary>Makes a container for the devices in the room depeding on the type we are trying to undo.  This should always be a room, so we use the type of the room and maybe the original.</summary>
            /// <param name="type">This is the type to convert to, which should always be room for this class</param>
            /// <param name="key">The key that was passed and that is cached in the base class as it's the container key.</param>
            /// <returns>An <see cref="INodeCollection" /> that is the best guess for this type.</returns>
            protected override INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key) 
            {
                // The type and key arguments are ignored; the room is always rebuilt from the
                // memento under the recorded name and parent.
                return UndoModifyRoom.MakeRoom(_venueViewModel, _containerName, _original, _parentKey);
            }

            /// <summary>Removes the keys from the room.</summary>
            /// <returns>
            ///     True if it executes correctly, false if it doesn't
            /// </returns>
            public override bool Unexecute()
            {
                // Building existence is sampled before the base removal so a change caused by this
                // undo can be detected afterwards.
                var oldBuildingCount = _nodeAggregator.DoesAnyVenueBuildingExist;

                var res = base.Unexecute();

                // If removing view modes because no building exists.
                if (oldBuildingCount && !_nodeAggregator.DoesAnyVenueBuildingExist && _layerConductor.ActiveItem == _nodeAggregator.Root)
                {
                    _stateMachine.ChangeMode(VenueModes.General);
                }

                return res;
            }
        }

        /// <summary>Queues the removal of a room</summary>
        internal class UndoRemoveRoom : UndoRemoveCollection
        {
            /// <summary>The original memento</summary>
            private readonly IMemento _original;

            /// <summary>   The _model   </summary>
            private readonly IRoomModel _model;

            /// <summary>   The node aggregator   </summary>
            private readonly INodeAggregator _nodeAggregator;

            /// <summary>   The layer conductor   </summary>
            private readonly ILayerConductor _layerConductor;

            /// <summary>   State machine for handling venue modes    </summary>
            private readonly IStateMachine _stateMachine;

            /// <summary>Initializes a new instance of the <see cref="UndoRemoveRoom" /> class.</summary>
            /// <param name="model">The room model.</param>
            /// <param name="key">The key to put it in .</param>
            /// <param name="vvm">The venue view model.</param>
            public UndoRemoveRoom(IRoomModel model, IVenueElementKey key, VenueViewModel vvm)
                : base(key, new Point(), vvm)
            {
                // The snapshot is taken before removal, so the room can later be rebuilt with its
                // recorded state.
                _original = new SerializableMemento();
                _model = model;
                _original.SetState(_model);

                _nodeAggregator = vvm._nodeAggregator;
                _layerConductor = vvm._layerConductor;
                _stateMachine = vvm._stateMachine;
            }

            /// <summary>Does the Undo of the RemoveCollection of the <see cref="VenueViewModel" /></summary>
            /// <returns>True if it executes correctly, false if it doesn't</returns>
            public override bool Execute()
            {
                // Whether any building existed is captured before removal, so the mode switches to
                // General only when this step removed the last building while the root layer is
                // active.
                var oldBuildingCount = _nodeAggregator.DoesAnyVenueBuildingExist;
                // The count is taken from the model, not the surface, since partitioned rooms can
                // nest children inside children; it is re-read after partition removal because
                // that may have removed items.
                var count = _model.Items.Count(); // Stores count for children of VenueViewModel, which is a different count maybe because partitioned rooms add children to children..
                // With partition buttons present, the nested rooms' partitions are removed through
                // the service first, so references are cleared inside the rooms rather than at the
                // venue root.
                if (_model.Items.OfType<IQSurfacePartitionButtonModel>().Any())
                {
                    // In case this is a partition, we want to delete references within rooms themselves and not at the venue root level
                    var rDoomed = _model.Items.OfType<IRoomModel>().Select(x => x.Key);
                    Caliburn.Micro.IoC.Get<IPartitionRemovalService>().RemovePartitions(rDoomed);

                    // Because we might have removed something.
                    count = _model.Items.Count();
                }

                // Children are walked from the last index down, and an index past the end is
                // skipped, because each RemoveWithUndo can shrink the item list by more than one.
                // Children without a view model on the surface are left in place.
                for (var i = count - 1; i >= 0; --i)
                {
                    if (i >= _model.Items.Count())
                        continue;
                    var child = _model.Items.ElementAt(i);
                    var childVM = _venueViewModel.Find(child.Key);
                    if (childVM != null)
                    {
                        _venueViewModel.RemoveWithUndo(childVM);
                    }
                }

                base.Execute();

                if (oldBuildingCount && !_nodeAggregator.DoesAnyVenueBuildingExist && _layerConductor.ActiveItem == _nodeAggregator.Root)
                {
                    _stateMachine.ChangeMode(VenueModes.General);
                }

                return true;
            }

            /// <summary>Executes an Undo of the Remove contianer.</summary>
            /// <returns>True if it executes correctly, false if it doesn't</returns>
            public override bool Unexecute()
            {
                // The reverse check switches to Building only when rebuilding the room created the
                // first building, the root layer is active, and the rebuild succeeded.
                var oldBuildingCount = _nodeAggregator.DoesAnyVenueBuildingExist;
                var res = base.Unexecute();

                // Indicate the venue mode change so the LHS tree view can listen.
                if (res && !oldBuildingCount && _nodeAggregator.DoesAnyVenueBuildingExist && _layerConductor.ActiveItem == _nodeAggregator.Root)
                {
                    _stateMachine.ChangeMode(VenueModes.Building);
                }

                return res;
            }

            /// <summary>Makes a container for the devices in the room depeding on the type we are trying to undo.  This should always be a room, so we use the type of the room and maybe the original.</summary>
            /// <param name="type">This is the type to convert to, which should always be room for this class</param>
            /// <param name="key">The key that was passed and that is cached in the base class as it's the container key.</param>
            /// <returns>An <see cref="INodeCollection" /> that is the best guess for this type.</returns>
            protected override INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key)
            {
                return UndoModifyRoom.MakeRoom(_venueViewModel, _containerName, _original, _parentKey);
            }
        }

        /// <summary>
        ///     This is for resetting a room when options don't change if it's a room.
        /// </summary>
        internal sealed class UndoModifyRoom
        {
            /// <summary>
            ///     Makes a room from the Memento object passed to it.
            /// </summary>
            /// <param name="vvm">  The vvm </param>
            /// <param name="containerName">    Name of the container. </param>
            /// <param name="memento">  The memento to remake the room from </param>
            /// <param name="parentKey">    The key of the new parent   </param>
            /// <returns>   The <see cref="INodeCollection"/>. </returns>
            public static INodeCollection MakeRoom(VenueViewModel vvm, string containerName, IMemento memento, IVenueElementKey parentKey = null)
            {
                IRoomModel result;
                // A fresh coordinator built with false is used for this one deserialization and
                // restored when the using block ends.
                using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
                {
                    result = (IRoomModel)memento.GetState();
                }
                // The recorded name overrides whatever name the memento holds.
                result.Name = containerName;
                var parent = vvm.Model.Find(parentKey);
                // If the parent key does not resolve, the room is added without a parent.
                if (parent != null)
                {
                    result.Parent = parent;
                }

                vvm._model.Add(result);
                return result;
            }
        }

        /// <summary>
        ///     Undoes the addition of a <see cref="IVenueFloor" /> which is actually adding both a floor and a room
        ///     collection.
        /// </summary>
        internal class UndoAddFloor : ICommand
        {
            /// <summary>    The venue model.     </summary>
            private readonly IVenueModel _venueModel;

            /// <summary>
            ///     The venue view model.
            /// </summary>
            private readonly VenueViewModel _venueViewModel;

            /// <summary>    The vm factory     </summary>
            private readonly IVenueViewModelFactory _vmFactory;

            /// <summary>    collection to put the building in   </summary>
            private readonly IVenueElementKey _buildingKey;

            /// <summary>    The node aggregator   </summary>
            private readonly INodeAggregator _nodeAggregator;

            /// <summary>    The new room collection model </summary>
            private IVenueElementKey _floorKey;

            /// <summary>   The new room model </summary>
            private IVenueElementKey _roomKey;

            /// <summary>
            ///     Initializes a new instance of the <see cref="UndoAddFloor" /> class.
            /// </summary>
            /// <param name="venueModel">   The venue model.  </param>
            /// <param name="venueViewModel">   The venue view model.     </param>
            /// <param name="vmFactory">    The vm factory.</param>
            /// <param name="nodeAggregator">   The node aggregator   </param>
            /// <param name="buildingKey">  collection to put the building in </param>
            public UndoAddFloor(IVenueModel venueModel, VenueViewModel venueViewModel, IVenueViewModelFactory vmFactory, INodeAggregator nodeAggregator, IVenueElementKey buildingKey)
            {
                _venueModel = venueModel;
                _venueViewModel = venueViewModel;
                _vmFactory = vmFactory;
                _nodeAggregator = nodeAggregator;
                _buildingKey = buildingKey;
            }

            #region ICommand Members

            /// <summary>   
            /// Executes the given action.    
            /// </summary>
            /// <returns>   
            /// true if it succeeds, false if it fails.   </returns>
            public bool Execute()
            {
                // Both keys are null on the first run, so the model creates them; on redo the
                // saved keys are passed back so the floor and room come back under the same keys
                // that Unexecute looks up.
                var newRoom = _venueModel.CreateAndAdd(RoomTypes.Regular, _roomKey);
                _roomKey = newRoom.Key;

                var newFloor = _venueModel.CreateAndAddRoomCollection(RoomTypes.Regular, _floorKey);
                _floorKey = newFloor.Key;

                // Compute where to put it
                var newPoint = newRoom.LocationHint.ToWindowsPoint();
                newPoint.X += _venueViewModel.GridSize * 2;
                newPoint.Y += _venueViewModel.GridSize * 2;

                var roomViewModel = _vmFactory.Create(newRoom, _venueViewModel) as IRoomViewModel;
                var floorViewModel = _vmFactory.Create(newFloor, _venueViewModel) as IRoomCollectionViewModel;

                // The floor view is added before the room view, and both exist before the moves
                // below nest the room in the floor and the floor in the building.
                _venueViewModel.Add(floorViewModel);
                _venueViewModel.Add(roomViewModel, newPoint);

                _venueModel.MoveToContainer(newRoom.Key, newFloor.Key, newRoom.LocationHint);
                _venueModel.MoveToContainer(newFloor.Key, _buildingKey, newFloor.LocationHint);

                return true;
            }

            /// <summary>
            /// Undoes this instance.
            /// </summary>
            /// <returns>true for success</returns>
            public bool Unexecute()
            {
                // Only the floor view is removed; the true arguments of Remove are relied on to
                // also take the nested room.
                var view = _venueViewModel.Find(_floorKey);
                _venueViewModel.Remove(view, true, true);

                return true;
            }
            #endregion ICommand Members
        }
    }
    #endregion UndoHelpers and Undo/Redo code
}
