/*
 * Adds ordered speaker products into a container, gives each new speaker a node address that does
 * not conflict, and asks the user for a rack start address through a modal dialog. It also decides
 * when the online control modes may open, and steps the state machine forward or back through the
 * offline design and online control modes. Several undo commands live here: one rebuilds a device
 * from a memento, one adds view models for model items that already exist, and a composite family
 * adds or removes a collection together with its child commands. The collection commands share
 * their container key, location, name, type and parent key with the venue view model and its
 * model. Node online-status events refresh the mode guards and publish a sync event, and the
 * explicit interface members hand out base surface values.
 */
namespace Venue.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Enumerations;
    using Foundation.Events;
    using Foundation.Interfaces;

    using TELTANEX.VALRIBEX.Storage;
    using TELTANEX.VALRIBEX.Storage.Interfaces;

    using PMComponents.Interfaces;
    using PMComponents.ViewModels;

    using Utilities;
    using Utilities.Canvases;
    using Utilities.ViewModels;

    using Exception = System.Exception;

    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, IVenueViewInfo
    {
        /// <summary>
        /// Adds the ordered quantity one unit at a time so each new child can be addressed on its
        /// own. For each unit it records the keys already in the collection, adds the product, and
        /// treats keys not seen before as new. Each new node gets an alias on the container, and
        /// the start address moves on for powered speakers. If any add fails, the collection view
        /// model is removed and false is returned. For example, a quantity of 3 runs the loop three
        /// times, with one AddProducts call each.
        /// </summary>
        private bool AddSpeakersToContainers(
            IProductInfo productInfo,
            ref Point dropPoint,
            IVenueElementKey containerKey,
            QuantityItem<IProductInfo> actualItem,
            ref IDeviceCreationSettings creationSettings,
            INodeCollection collectionModel,
            ICollectionViewModel collectionViewModel)
        {
            List<IVenueElementKey> preExisitingKeysInContainer = null;
            var numOfItemsToBeAdded = actualItem.Quantity;
            // Forces each AddProducts call to create a single unit. The caller's item keeps the
            // quantity of 1 after this method returns.
            actualItem.Quantity = 1;
            for (var addLoop = 0; addLoop < numOfItemsToBeAdded; addLoop++)
            {
                // Taken before each add, so the key difference after the add holds only what this
                // iteration created.
                preExisitingKeysInContainer = collectionViewModel.Items.Select(c => c.Key).ToList();
                if (!collectionViewModel.AddProducts(actualItem, false, ref creationSettings, dropPoint.ToDrawingPoint()))
                {
                    // A failed add removes the whole collection view model, with both flags set,
                    // and stops the loop.
                    Remove(collectionViewModel, true, true);
                    return false;
                }

                // Starts at 0 on each iteration and stays 0 when none of the new items is a Node.
                var existingOrLastAddress = (ushort)0;
                foreach (var item in collectionViewModel.Items.Where(c => !preExisitingKeysInContainer.Contains(c.Key)))
                {
                    var addedItem = collectionModel.GetByElementKey(item.Key);
                    var venueDevice = addedItem as IVenueDevice;
                    var speakerFromModel = addedItem as Node;
                    if (speakerFromModel != null)
                    {
                        // Worked example: a new speaker at address 5 gives 6. If 6 already
                        // conflicts, it falls back to 0. With several new nodes, the value from
                        // the last one is the one used after the loop.
                        existingOrLastAddress = (ushort)(speakerFromModel.Address + 1);
                        if (NodeCollectionManager.Instance.DoesAddressConflictExist(new List<ushort> { existingOrLastAddress }))
                        {
                            existingOrLastAddress = 0;
                        }
                    }

                    // If the container is not a NodeCollection, the cast gives null and that null
                    // is passed to AddDeviceToAliases.
                    var containerModel = NodeCollectionManager.Instance.GetByElementKey(containerKey) as NodeCollection;
                    AddDeviceToAliases(venueDevice, containerModel, existingOrLastAddress);
                }

                // Only powered speakers move the start address on, ready for the next iteration's
                // add.
                if (SpeakerModel.IsPoweredSpeaker(productInfo.ProductName))
                {
                    var container = NodeCollectionManager.Instance.GetByElementKey(containerKey);
                    if (container is CircuitableGriddedNodeCollection)
                    {
                        var containerCircuitable = container as CircuitableGriddedNodeCollection;
                        if (containerCircuitable.AliasedArrays != null && containerCircuitable.AliasedArrays.Count > 0)
                        {
                            // Jumps past the aliased arrays. For example, with
                            // existingOrLastAddress 6 and two aliased arrays, the next start
                            // address is 8.
                            actualItem.StartNodeAddress = (ushort)(existingOrLastAddress + containerCircuitable.AliasedArrays.Count);
                        }
                        else
                        {
                            actualItem.StartNodeAddress++;
                        }
                    }
                    else
                    {
                        actualItem.StartNodeAddress++;
                    }

                    // A start address that conflicts is reset to 0, as the per-device address is
                    // above.
                    if (NodeCollectionManager.Instance.DoesAddressConflictExist(new List<ushort> { actualItem.StartNodeAddress }))
                    {
                        actualItem.StartNodeAddress = 0;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the rack-address dialog modally, sized by the node count. It must be initialized
        /// before ShowDialog, because that call blocks until the dialog closes. On cancel it
        /// returns false and leaves the ref argument as it was. Otherwise it writes back the
        /// address the user entered and returns true.
        /// </summary>
        private bool GetUserAddressing(int numOfNodes, ref ushort userEnteredAddress)
        {
            var rackAddressInformation = new PMRackAddressInformation
            {
                HouseNoneAmplifiersCount = numOfNodes
            };
            _addressRackViewModel.Initialize(rackAddressInformation);
            _windowGovernor.ShowDialog(_addressRackViewModel);

            if (_addressRackViewModel.IsOperationCanceled)
            {
                return false;
            }
            else
            {
                userEnteredAddress = _addressRackViewModel.AssociatedRackAddressInfo.HouseNoneAddress;
            }

            return true;
        }

        /// <summary>
        /// True only when the manager exists, online mode is on, either online modes can execute or
        /// auto-match was pressed, no conflict is present, and no matched node is still offline.
        /// The nested checks short-circuit, so the node scan runs only after all earlier conditions
        /// pass.
        /// </summary>
        private bool CanOpenOnlineControlModes
        {
            get
            {
                if (NodeCollectionManager.Instance.IsNotNull())
                {
                    if (NodeCollectionManager.Instance.OnlineMode)
                    {
                        if (NodeCollectionManager.Instance.CanExecuteOnlineModes || IsAutoMatchPressed)
                        {
                            if (!IsConflictPresent)
                            {
                                return !IsAnyNodeBusyInSynchronization();
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A node counts as busy when it is matched but not yet online. The first such node ends
        /// the scan with true.
        /// </summary>
        private bool IsAnyNodeBusyInSynchronization()
        {
            foreach (var node in NodeCollectionManager.Instance.VenueNodes)
            {
                // The cast to INodeOperations throws if a venue node does not implement it.
                if (node.IsMatched && !((INodeOperations)node).Online)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Undo command that rebuilds a device from a memento on Execute and removes it by key on
        /// Unexecute. The key from the first Execute is kept, so every redo brings back the device
        /// under that same key.
        /// </summary>
        private class UndoMakeDeviceFromMemento : ICommand
        {
            private readonly PMVenueViewModel _vvm;
            private readonly INodeMemento _memento;
            private readonly IVenueElementKey _containerKey;
            private IVenueDevice _model;
            private IVenueElementKey _key;
            /// <summary>
            /// Taken at construction and set again around GetState, so rebuilding later uses the
            /// coordinator in place when the command was made, not whatever is global at redo time.
            /// </summary>
            private readonly IDeserializationCoordinator _coordinator;
            /// <summary>
            /// The view model from the first Execute is exposed to the caller rather than added to
            /// the surface.
            /// </summary>
            private bool _firstTimeCreateVM = true;

            public IVenueObject VenueObjectViewModel { get; set; }

            public UndoMakeDeviceFromMemento(PMVenueViewModel vvm, INodeMemento memento)
            {
                _vvm = vvm;
                _memento = memento;
                _containerKey = memento.ParentKey;
                // The memento is given both the aggregator and the product factory before any
                // GetState call needs them.
                _memento.Initialize(_vvm._nodeAggregator);
                _memento.Initialize(_vvm._productFactory);
                _coordinator = DeserializationGlobalService.Coordinator;
            }

            public bool Execute()
            {
                try
                {
                    using (DeserializationGlobalService.SetCoordinator(_coordinator))
                    {
                        _model = (IVenueDevice)_memento.GetState();
                    }

                    // The first run records the model's key. Later runs that produce a different
                    // key have the recorded one pushed back onto the model, but only if the model
                    // supports IModifyKey.
                    if (_key.IsNull())
                    {
                        _key = _model.Key;
                    }
                    else if (!_key.Equals(_model.Key))
                    {
                        var modifyableKey = _model as IModifyKey;
                        modifyableKey?.SetKey(_key);
                    }

                    // With a container, the device goes in at its location hint, and a view model
                    // is made only when its parent is not a gridded collection. Without a
                    // container it goes on the current layer and always gets a view model.
                    if (_containerKey.IsNotNull())
                    {
                        _vvm._model.InsertDevice(_model, _containerKey, _model.LocationHint);
                        if (!(_model.Parent is IGriddedNodeCollection))
                        {
                            MakeAndExposeVM();
                        }
                    }
                    else
                    {
                        _vvm._model.InsertDevice(_model, _vvm.LayerKey);
                        MakeAndExposeVM();
                    }
                }
                catch (Exception e)
                {
                    ExceptionTracker.Send(e);
                    TelnetLog.Fail("Creating device from NodeMemento failed: " + e);
                }

                return true;
            }

            /// <summary>
            /// The first call only stores the new view model in VenueObjectViewModel. Later calls
            /// add it to the surface unless a view model with the same key is already there, which
            /// avoids duplicates on repeated redo.
            /// </summary>
            private void MakeAndExposeVM()
            {
                IVenueObject newlyAddedViewModel =
                    _vvm._vmFactory.Create(_model, _vvm);
                if (_firstTimeCreateVM)
                {
                    _firstTimeCreateVM = false;
                    this.VenueObjectViewModel = newlyAddedViewModel;
                    return;
                }

                if (_vvm.Find(newlyAddedViewModel.Key).IsNull())
                {
                    _vvm.Add(newlyAddedViewModel);
                }
            }

            /// <summary>
            /// Unselects the device's view model, if any, before removing the model by the stored
            /// key. Errors are reported and logged, and true is always returned.
            /// </summary>
            public bool Unexecute()
            {
                try
                {
                    var vm = _vvm.Find(_key);
                    if (vm.IsNotNull())
                    {
                        _vvm.UnselectOnly(vm);
                    }

                    _vvm._model.Remove(_key);
                }
                catch (Exception e)
                {
                    ExceptionTracker.Send(e);
                    TelnetLog.Fail("Removing device failed: " + e);
                }

                return true;
            }

            public override string ToString()
            {
                var msg = string.Format("Create device from memento: {0}", _memento);
                return msg;
            }
        }

        /// <summary>
        /// Command that creates surface view models for model items found by the given keys.
        /// Unexecute does nothing.
        /// </summary>
        private class UndoAddDeviceViewModels : ICommand
        {
            private readonly PMVenueViewModel _vvm;
            private readonly IEnumerable<IVenueElementKey> _keys;

            public UndoAddDeviceViewModels(PMVenueViewModel vvm, IEnumerable<IVenueElementKey> keys)
            {
                _vvm = vvm;
                _keys = keys;
            }

            public bool Execute()
            {
                try
                {
                    // The query is lazy: Find and view model creation run only when Add enumerates
                    // vmsToAdd. The assert checks the sequence, not each element.
                    var items = _keys.Select(key => _vvm._model.Find(key));
                    TelnetLog.Assert(items.IsNonNull());
                    var vmsToAdd =
                        items.Select(CreateVMUnlessExists).Where(model => model.IsNotNull());
                    _vvm.Add(vmsToAdd);
                }
                catch (Exception e)
                {
                    ExceptionTracker.Send(e);
                    TelnetLog.Fail("Adding device view-models failed: " + e);
                }

                return true;
            }

            /// <summary>
            /// Returns null when a view model with the item's key already exists, and the Where
            /// filter drops those nulls.
            /// </summary>
            private IVenueObject CreateVMUnlessExists(IVenueItem item)
            {
                var vvm = _vvm.Find(item.Key);
                if (vvm.IsNotNull())
                {
                    return null;
                }

                vvm = _vvm._vmFactory.Create(item, _vvm);
                return vvm;
            }

            public bool Unexecute()
            {
                return true;
            }
        }

        /// <summary>
        /// Handles placement of system, nodecollection, circuit, speaker and amp in the modelvenue, venueviewmodel.
        /// All viewmodels of the collection should be added.
        /// When the place holder collection is removed, its children collections/devices are cascaded as well.
        /// </summary>
        internal abstract class UndoModifyCollection : IComposite, IDisposable
        {
            /// <summary>
            /// Key of the collection this command creates or removes. It stays the same across
            /// repeated Execute and Unexecute calls.
            /// </summary>
            protected IVenueElementKey _containerKey;

            /// <summary>
            /// Each undo modify collection is associated with a container that will hold the collection/device,
            /// so, if we do an undo on a destroy operation on the placeholder, we have to put this back in its parent container.
            /// And, the parent key could be null.
            /// </summary>
            protected IVenueElementKey _parentKey;

            /// <summary>
            /// Surface position used when the collection's view model is added, and as the drop
            /// point when moving it back to its parent.
            /// </summary>
            protected Point _location;
            protected PMVenueViewModel _venueViewModel;
            /// <summary>
            /// Name and type are captured so a recreated collection matches the one that was
            /// removed.
            /// </summary>
            protected String _containerName;
            protected DeviceContainerType _containerType;

            /// <summary>
            /// Created lazily by Add. Null means no children, and Count, GetChild and Remove all
            /// allow for that.
            /// </summary>
            protected List<ICommand> _children;

            /// <summary>
            /// Static, so one setting applies to every collection command at once. CanAdd returns
            /// it whatever the child is.
            /// </summary>
            private static bool _multipleUndo;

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

            /// <summary>
            /// Reads name, type and parent key from the current model. If no collection with the
            /// key exists, these stay at their defaults and the parent key stays null.
            /// </summary>
            public UndoModifyCollection(IVenueElementKey containerKey, Point location, PMVenueViewModel venueViewModel)
            {
                _containerKey = containerKey;
                _location = location;
                _venueViewModel = venueViewModel;

                var containerModel = _venueViewModel._model.Find(containerKey) as INodeCollection;
                if (containerModel.IsNotNull())
                {
                    _containerName = containerModel.Name;
                    _containerType = containerModel.ContainerType;
                    if (containerModel.Parent.IsNotNull())
                    {
                        _parentKey = containerModel.Parent.Key;
                    }
                }
            }

            /// <summary>
            /// Recreates the collection first. Only when a non-blank name was captured does it
            /// restore that name, then move the collection under the recorded parent if its current
            /// parent exists and has a different key.
            /// </summary>
            protected void CreateCollection()
            {
                AddCollection(_containerKey, _containerType);

                if (!string.IsNullOrWhiteSpace(_containerName))
                {
                    var containerModel = _venueViewModel._model.Find(_containerKey) as INodeCollection;
                    TelnetLog.Assert(containerModel.IsNotNull());
                    if (containerModel.IsNotNull())
                    {
                        containerModel.Name = _containerName;
                        if (containerModel.Parent.IsNotNull() && containerModel.Parent.Key != _parentKey)
                        {
                            _venueViewModel._model.MoveToContainer(_containerKey, _parentKey, _location.ToDrawingPoint());
                        }
                    }
                }
            }

            /// <summary>
            /// Creates the model through the overridable factory, builds its view model, and places
            /// it on the surface at the stored location.
            /// </summary>
            protected void AddCollection(IVenueElementKey containerKey, DeviceContainerType containerType)
            {
                var virtualRack = FactoryCollection(containerType, containerKey);
                var vm = _venueViewModel._vmFactory.Create(virtualRack, _venueViewModel);
                _venueViewModel.Add(vm, _location);
            }

            /// <summary>
            /// By default it creates the collection under the recorded parent key. Derived commands
            /// can override how the model is built.
            /// </summary>
            protected virtual INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key)
            {
                return _venueViewModel._model.CreateAndAdd(type, key, _parentKey);
            }

            /// <summary>
            /// Removes the surface view model whose key matches the container. SingleOrDefault
            /// throws if more than one item has that key, and nothing happens when none does.
            /// </summary>
            protected virtual void RemoveCollection()
            {
                var deviceVM = _venueViewModel.Items.SingleOrDefault(vm => vm.Key.Equals(_containerKey));
                if (deviceVM != null)
                {
                    _venueViewModel.Remove(deviceVM, true, true);
                }
            }

            /// <summary>
            /// Debug text showing the type, container key, location and each child's own text
            /// between start and end markers.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.Append("==== ");
                sb.Append(base.ToString());
                sb.AppendLine(" ====");
                sb.AppendLine("Container: " + _containerKey);
                sb.AppendLine("Location: " + _location.ToString());
                if (_children != null)
                {
                    sb.AppendLine("---children start---");
                    for (var i = 0; i < _children.Count; i++)
                    {
                        sb.AppendLine(_children[i].ToString());
                    }

                    sb.AppendLine("---children end---");
                }

                return sb.ToString();
            }

            public void Add(ICommand child)
            {
                if (_children == null)
                {
                    _children = new List<ICommand>();
                }

                _children.Add(child);
            }

            public virtual bool CanAdd(ICommand child)
            {
                return MultipleUndo;
            }

            public void Remove(ICommand child)
            {
                if (_children == null)
                {
                    return;
                }

                _children.Remove(child);
            }

            /// <summary>
            /// Returns null when no children were ever added. Otherwise an index out of range
            /// throws.
            /// </summary>
            public ICommand GetChild(int i)
            {
                if (_children == null)
                {
                    return null;
                }

                return _children[i];
            }

            public int Count
            {
                get
                {
                    return _children == null ? 0 : _children.Count;
                }
            }

            /// <summary>
            /// Swaps the child in place, keeping its position in execution order. Nothing happens
            /// if the child is not present.
            /// </summary>
            public void Replace(ICommand childToBeReplaced, ICommand childToReplaceWith)
            {
                if (_children.Contains(childToBeReplaced))
                {
                    _children[_children.IndexOf(childToBeReplaced)] = childToReplaceWith;
                }
            }

            /// <summary>
            /// Disposes only the children that implement IDisposable. Other children are left as
            /// they are.
            /// </summary>
            public void Dispose()
            {
                if (_children != null)
                {
                    foreach (var child in _children)
                    {
                        var disposableChild = child as IDisposable;
                        disposableChild?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Execute builds the collection, puts its empty columns back, then runs the children in
        /// order. Unexecute undoes the children in reverse, then removes the collection.
        /// </summary>
        internal class UndoAddCollection : UndoModifyCollection, ICommand
        {
            /// <summary>
            /// Positions of empty columns captured at construction, so redo can rebuild the same
            /// gaps in the grid.
            /// </summary>
            private List<ushort> _emptyColumns;

            public UndoAddCollection(IVenueElementKey containerKey, Point location, PMVenueViewModel venueViewModel)
                : base(containerKey, location, venueViewModel)
            {
                var container = GetContainer();
                if (container.IsNotNull())
                {
                    _emptyColumns = container.GetLocationsOfEmptyColumns();
                }
            }

            /// <summary>
            /// Runs the base constructor first, then replaces the captured name, type and parent
            /// key with the given values, so they win even when the model could not supply them.
            /// </summary>
            public UndoAddCollection(
                IVenueElementKey containerKey,
                Point location,
                PMVenueViewModel venueViewModel,
                String containerName,
                DeviceContainerType containerType,
                IVenueElementKey parentKey)
                : this(containerKey, location, venueViewModel)
            {
                this._containerName = containerName;
                this._containerType = containerType;
                this._parentKey = parentKey;
            }

            /// <summary>
            /// Inserts a column at each recorded position, in recorded order, if the gridded
            /// container exists.
            /// </summary>
            private void AddEmptyRows()
            {
                if (_emptyColumns.IsNull() || _emptyColumns.Count < 0)
                {
                    return;
                }

                var container = GetContainer();
                if (container.IsNotNull())
                {
                    foreach (var emptyColumn in _emptyColumns)
                    {
                        container.InsertColumn(emptyColumn);
                    }
                }
            }

            /// <summary>
            /// Returns null when there is no view model or model, or when the key does not resolve
            /// to a gridded collection.
            /// </summary>
            private IGriddedNodeCollection GetContainer()
            {
                return _venueViewModel?._model != null ?
                    _venueViewModel._model.Find(_containerKey) as IGriddedNodeCollection :
                    null;
            }

            /// <summary>
            /// The collection must exist before columns or children can be put back into it.
            /// </summary>
            public bool Execute()
            {
                CreateCollection();
                AddEmptyRows();
                if (_children.IsNotNull())
                {
                    for (var i = 0; i < _children.Count; i++)
                    {
                        _children[i].Execute();
                    }
                }

                return true;
            }

            /// <summary>
            /// Children are undone last-first, so later steps are reversed before the earlier ones
            /// they rely on. The container is removed at the end.
            /// </summary>
            public bool Unexecute()
            {
                if (_children.IsNotNull())
                {
                    for (var i = _children.Count - 1; i >= 0; i--)
                    {
                        _children[i].Unexecute();
                    }
                }

                RemoveCollection();
                return true;
            }
        }

        /// <summary>
        /// The mirror of UndoAddCollection. Execute removes the collection and then runs the
        /// children, and Unexecute undoes the children in reverse and then recreates the
        /// collection.
        /// </summary>
        internal class UndoRemoveCollection : UndoModifyCollection, ICommand
        {
            public UndoRemoveCollection(IVenueElementKey containerKey, Point location, PMVenueViewModel venueViewModel)
                : base(containerKey, location, venueViewModel)
            {
            }

            public virtual bool Execute()
            {
                RemoveCollection();

                if (_children.IsNotNull())
                {
                    for (var i = 0; i < _children.Count; i++)
                    {
                        _children[i].Execute();
                    }
                }

                return true;
            }

            public virtual bool Unexecute()
            {
                if (_children.IsNotNull())
                {
                    for (var i = _children.Count - 1; i >= 0; i--)
                    {
                        _children[i].Unexecute();
                    }
                }

                CreateCollection();
                return true;
            }
        }

        internal partial class UndoAddRoom : UndoAddCollection
        {
            private IMemento _original;
            private IRoomModel _model;
        }

        /// <summary>
        /// Switches both circuit indications to TestMode if either one differs from it, then enters
        /// ClearToTest mode unless the state machine is already in it.
        /// </summary>
        private void SetCircuitIndicationToTestMode()
        {
            if (!SpeakerCircuitTypeShown.Equals(CircuitIndications.TestMode) || !RackCircuitTypeShown.Equals(CircuitIndications.TestMode))
            {
                SetCircuitIndication(CircuitIndications.TestMode, CircuitIndications.TestMode);
            }

            if (!_stateMachine.IsInMode(PMDeviceMode.ClearToTest))
            {
                _stateMachine.ChangeMode(PMDeviceMode.ClearToTest);
            }
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public IVenueObject FirstSelectedItem
        {
            get
            {
                return _selectedItems.FirstOrDefault();
            }
        }

        /// <summary>
        /// Moves one step forward through ArrayTemplate, Speakers, Amplifiers, SpeakerTunings, then
        /// GoOnline, ConnectVenue, EditGroups, SelectInputSources, TestSystem, TuneSystem and
        /// RunShow. Each step runs only if its guard allows it, and in any other mode nothing
        /// happens.
        /// </summary>
        public void NextMode()
        {
            if (_stateMachine.IsInMode(PMOfflineDesign.ArrayTemplate))
            {
                if (CanOpenAddSpeakers)
                {
                    OpenAddSpeakers();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.Speakers))
            {
                if (CanOpenAddAmplifiers)
                {
                    OpenAddAmplifiers();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.Amplifiers))
            {
                if (CanSetSpeakerTunings)
                {
                    SetSpeakerTunings();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.SpeakerTunings))
            {
                if (CanGoOnline)
                {
                    GoOnline();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.ConnectVenue))
            {
                if (CanOpenEditGroups)
                {
                    OpenEditGroups();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.EditGroups))
            {
                if (CanOpenSelectInputSources)
                {
                    OpenSelectInputSources();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.SelectInputSources))
            {
                if (CanOpenTestSystem)
                {
                    OpenTestSystem();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.TestSystem))
            {
                if (CanOpenTuneSystem)
                {
                    OpenTuneSystem();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.TuneSystem))
            {
                if (CanOpenRunShow)
                {
                    OpenRunShow();
                }
            }
        }

        /// <summary>
        /// Steps back through the same sequence, with GoOnline used between EditGroups and
        /// ConnectVenue. TuneSystem is the latest mode handled and Speakers the earliest, so
        /// ArrayTemplate and RunShow have no previous step here.
        /// </summary>
        public void PreviousMode()
        {
            if (_stateMachine.IsInMode(PMOnlineControl.TuneSystem))
            {
                if (CanOpenTestSystem)
                {
                    OpenTestSystem();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.TestSystem))
            {
                if (CanOpenSelectInputSources)
                {
                    OpenSelectInputSources();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.SelectInputSources))
            {
                if (CanOpenEditGroups)
                {
                    OpenEditGroups();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.EditGroups))
            {
                if (CanGoOnline)
                {
                    GoOnline();
                }
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.ConnectVenue))
            {
                if (CanSetSpeakerTunings)
                {
                    SetSpeakerTunings();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.SpeakerTunings))
            {
                if (CanOpenAddAmplifiers)
                {
                    OpenAddAmplifiers();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.Amplifiers))
            {
                if (CanOpenAddSpeakers)
                {
                    OpenAddSpeakers();
                }
            }
            else if (_stateMachine.IsInMode(PMOfflineDesign.Speakers))
            {
                if (CanOpenAddArrayTemplates)
                {
                    OpenAddArrayTemplates();
                }
            }
        }

        /// <summary>
        /// Only nodes that are Node instances get the handler. Calls should be paired, because
        /// subscribing twice makes the handler run twice for each event.
        /// </summary>
        private void SubscribeToNodeOnlineStatusChanged(bool subscribe)
        {
            foreach (var node1 in NodeCollectionManager.Instance.VenueNodes)
            {
                var node = node1 as Node;
                if (node != null)
                {
                    if (subscribe)
                    {
                        node.NodeOnlineStatusChanged += OnNodeOnlineStateChanged;
                    }
                    else
                    {
                        node.NodeOnlineStatusChanged -= OnNodeOnlineStateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the online mode guards, then publishes which node finished syncing.
        /// </summary>
        private void OnNodeOnlineStateChanged(Node node)
        {
            NotifyOnlineControlModes();
            _events.Publish(new PMNodeSyncCompletedEvent { OnlineNode = node });
        }

        #region IPMVenueViewModel
        /// <summary>
        /// Explicit interface members that return the base surface values.
        /// </summary>
        BindableCollection<IVenueObject> IPMVenueViewModel.Items
        {
            get { return base.Items; }
        }

        double IVenueViewInfo.CanvasHeight
        {
            get { return base.CanvasHeight; }
        }

        double IVenueViewInfo.CanvasWidth
        {
            get { return base.CanvasWidth; }
        }

        double IVenueViewInfo.ScrollX
        {
            get { return base.ScrollX; }
        }

        double IVenueViewInfo.ScrollY
        {
            get { return base.ScrollY; }
        }
        #endregion
    }
}
