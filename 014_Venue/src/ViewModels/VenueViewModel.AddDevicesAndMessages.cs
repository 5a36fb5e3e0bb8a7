namespace Venue.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Linq;
    using Caliburn.Micro;
    using EventLog;
    using Foundation;
    using Foundation.Events;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Venue;
    using TELTANEX.VALRIBEX.Storage.AVB;
    using Utilities;
    using Utilities.Canvases;
    using Utilities.ViewModels;
    using Venue.Views;
    using ICommand = Foundation.ICommand;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;
    using Vector = System.Windows.Vector;
    using HiQnetAddress = System.UInt16;

    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel
    {
        /// <summary>
        /// Triggers a command to add devices from the toolbox
        /// </summary>
        /// <param name="toolboxItem">the device that is to be added</param>
        /// <param name="dropPoint">where the drop occurred in device coordinates</param>
        /// <param name="discoveredDeviceModel">The discovered device information if available</param>
        private bool AddDevicesFromToolbox(QuantityItem<IProductInfo> toolboxItem, Point dropPoint, IDiscoveredDeviceModel discoveredDeviceModel = null)
        {
            TelnetLog.Assert(toolboxItem != null && toolboxItem.Data != null);

            // The assert flags the missing item in debug builds; this check still guards release
            // builds, where the assert does nothing to stop execution.
            if (toolboxItem == null || toolboxItem.Data == null)
            {
                TeltaNexLog.Log(new NullReferenceException(), "The attempted device addition could not be found");
                return false;
            }

            // A server product is added only if the server validation agrees; a refusal stops the
            // drop before any undo command is created.
            if (RALRAREXNodeIDHelpers.IsContrioServer(toolboxItem.Data.NodeClassID) && !VenueServerHelper.Instance.ValidateAndShowServerAddWarning(toolboxItem.Data.NodeClassID, true))
            {
                return false;
            }

            if (EthernetAVUtilities.IsAVBCompatibleDevice(toolboxItem.Data.NodeClassID))
            {
                EthernetAVUtilities.ShowAVBVenueOptions();
            }

            // A non-zero start address means the drop targets a specific HiQnet address; if a
            // device already owns it, the drop is refused rather than creating a duplicate.
            if (toolboxItem.StartNodeAddress != 0)
            {
                HiQnetAddress address = toolboxItem.StartNodeAddress;
                IVenueItem match = _nodeAggregator.GetByHiQnetAddress(address);
                TelnetLog.Assert(match == null);
                if (match != null)
                {
                    return false;
                }
            }

            IDeviceCreationSettings creationSettings = null;

            // Settings from the discovered device win; if it offers none, only its non-blank name
            // is carried over, and otherwise default creation settings are used.
            var deviceSettings = discoveredDeviceModel as IDiscoveredDeviceWithCreationSettings;
            if (deviceSettings != null)
            {
                creationSettings = deviceSettings.MakeDeviceCreationSettings();
            }
            else if (discoveredDeviceModel != null && !string.IsNullOrWhiteSpace(discoveredDeviceModel.Name))
            {
                creationSettings = new SimpleDeviceCreationSettings { Name = discoveredDeviceModel.Name };
            }
            
            var cmd = new UndoAddDevicesFromToolbox(_model, this, toolboxItem, dropPoint, LayerKey, creationSettings);

            try
            {
                // Auto-compositing is on while the command runs, so the nested actions it triggers
                // are recorded as one undo step.
                Caretaker.Instance.IsAutoCompositing = true;
                return Caretaker.Instance.AddExecute(cmd);
            }
            catch (Win32Exception)
            {
                //  Cancelled file save dialog launch by device editor.
                return false;
            }
            catch (Exception exception)
            {
                //  Something has gone terribly wrong, let's clear out the undo stack as we don't
                //  know what to expect anymore.
                ExceptionTracker.Send(exception);
                TelnetLog.Fail($"{@"The following unexpected failure occured."}{@"The undo stack will be cleared."}\n\n{exception}");
                // Any other failure leaves the undo history in an unknown state, so it is cleared
                // rather than risk undoing against a partly applied command.
                Caretaker.Instance.Clear();

                return false;
            }
            finally
            {
                // Auto-compositing is switched off in every path, including failures, so later
                // unrelated commands are not merged into this drop.
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Dragged and dropped device adding, the guts of AddDevicesFromToolbox without the undo step.  This allows the devices to be added
        /// to the venue without a user action being recorded.
        /// </summary>
        /// <param name="toolboxItem">the toolbox item to be added to the venue</param>
        /// <param name="dropPoint">where on the screen the item was dropped</param>
        /// <param name="keys">The node keys for any nodes being added</param>
        /// <returns>A set of surface items that were added, or null if they could not be added</returns>
        public List<IVenueObject> DoAddDevicesFromToolbox(QuantityItem<IProductInfo> toolboxItem, Point dropPoint, IList<IVenueElementKey> keys, IVenueElementKey containerKey, ref IDeviceCreationSettings creationSettings)
        {
            using (var wait = new WaitCursor())
            {
                BusyState.SetBusy();
                IProductInfo productInfo = toolboxItem.Data;
                if (TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(productInfo.ContainerType))
                {
                    List<IVenueObject> collectionViewModelList = new List<IVenueObject>();
                    QuantityItem<IProductInfo> qtItem = toolboxItem;
                    int numItems = 1;

                    // A product flagged composite but with no child devices is handled as a plain
                    // container product.
                    bool isComposite = productInfo.IsComposite && productInfo.ChildDevices != null && productInfo.ChildDevices.Count > 0;
                    if (isComposite)
                    {
                        numItems = productInfo.ChildDevices.Count;

                        // Composite products get one new container per quantity, and keys is
                        // indexed per copy, so it must hold at least Quantity entries.
                        for (var i = 0; i < toolboxItem.Quantity; i++)
                        {
                            //  Composite drops need to always be added to a different container
                            if (!AddDevices(productInfo, collectionViewModelList, dropPoint, keys[i], containerKey, numItems,
                                qtItem, ref creationSettings))
                            {
                                return null;
                            }
                            // Each further copy of a composite goes to the next free rack position
                            // after the last container, so copies do not stack at the drop point.
                            dropPoint = GetNextAvailablePositionForVRack(collectionViewModelList[collectionViewModelList.Count - 1] as ContainerViewModel);
                        }

                        return collectionViewModelList;
                    }

                    // A non-composite container product builds a single container using keys[0],
                    // whatever the quantity; a failure gives null rather than an empty list.
                    bool rslt = AddDevices(productInfo, collectionViewModelList, dropPoint, keys[0], containerKey, numItems, qtItem, ref creationSettings);

                    return rslt ? collectionViewModelList : null;
                }

                // Loose devices: one view model per unit of quantity, all placed together around
                // the drop point afterwards.
                IVenueObject[] venueObjects = new IVenueObject[toolboxItem.Quantity];

                // The margins are the largest width and height over all dropped devices, so the
                // surrounding placement leaves room for the biggest one.
                Vector placementMargins = new Vector(0, 0);
                for (int cnt = 0; cnt < toolboxItem.Quantity; cnt++)
                {
                    string name = creationSettings == null ? null : creationSettings.Name;
                    var deviceModel = _model.CreateAndInsertDevice(productInfo, containerKey, null, toolboxItem.StartNodeAddress, name, creationSettings);

                    var modifyKey = deviceModel as IModifyKey;
                    // Passive devices that stand in for a device already in the venue take the
                    // supplied key, in both the model and the device itself, so later lookups by
                    // key find them.
                    if (productInfo.IsPassive && keys[cnt] != null && modifyKey != null)
                    {
                        //  This device is backed by an actual device on the venue
                        bool isKeyChanged = _model.ChangeElementKey(deviceModel.Key, keys[cnt]);
                        modifyKey.SetKey(keys[cnt]);
                        TelnetLog.Assert(isKeyChanged);
                    }

                    venueObjects[cnt] = _vmFactory.Create(deviceModel, this);

                    IDeviceViewModel deviceModelViewModel = venueObjects[cnt] as IDeviceViewModel;
                    if (deviceModelViewModel != null)
                    {
                        Size placementMargin = deviceModelViewModel.VenuePlacementMargin;
                        if (placementMargin.Width > placementMargins.X)
                        {
                            placementMargins.X = placementMargin.Width;
                        }

                        if (placementMargin.Height > placementMargins.Y)
                        {
                            placementMargins.Y = placementMargin.Height;
                        }
                    }

                    // A device dropped at a fixed address is matched straight away against a
                    // discovered device at that address.
                    if (deviceModel is IAddressableDevice && toolboxItem.StartNodeAddress != 0 )
                    {
                        MatchDiscoveredDroppedDevice((deviceModel as IAddressableDevice).Address);
                    }
                }

                // Placement happens once after the loop, so every new device is laid out with the
                // same margins.
                Add(venueObjects, dropPoint, PlacementStrategy.Surrounding, placementMargins, ViewPort);

                return venueObjects.ToList();
            }
        }

        /// <summary>
        /// Adds the devices of a product into a newly created container
        /// </summary>
        private bool AddDevices(IProductInfo productInfo, IList<IVenueObject> collectionViewModelList, Point dropPoint, IVenueElementKey key,
            IVenueElementKey containerKey, int numItems, QuantityItem<IProductInfo> actualItem, ref IDeviceCreationSettings creationSettings)
        {
            // Without usable child devices, every one of numItems adds the same product into the
            // container.
            bool isComposite = productInfo.IsComposite && productInfo.ChildDevices != null && productInfo.ChildDevices.Count > 0;
            
            INodeCollection nodeCollection = _model.CreateAndAdd(productInfo.ContainerType, key, containerKey);
            ICollectionViewModel collectionViewModel = _vmFactory.Create(nodeCollection, this) as ICollectionViewModel;

            for (int i = 0; i < numItems; i++)
            {
                System.Drawing.Point? location = null;

                if (isComposite)
                {
                    //  Since we're dealing with children of a composite here, we want to get their product infos based on their class ID
                    IProductInfo childProductInfo = _prodInfo.GetProdInfoFromClassName(productInfo.ChildDevices[i]);

                    if (childProductInfo != null)
                    {
                        // Each composite child is added as its own product with a quantity of one,
                        // at column i of row 0 in the container; a child with no product info
                        // falls back to the previous item.
                        actualItem = new QuantityItem<IProductInfo>(childProductInfo);

                        location = new System.Drawing.Point(i, 0);
                    }
                }

                bool rslt = collectionViewModel.AddProducts(actualItem, true, ref creationSettings, location);
                if (!rslt)
                {
                    // A failed add removes the half-built container, so a partial composite never
                    // stays on the surface.
                    Remove(collectionViewModel, true, true);
                    return false;
                }
            }
            
            // The container is moved under its parent before being shown on the surface at the
            // drop point.
            MoveToContainer(nodeCollection, containerKey, dropPoint);
            Add(collectionViewModel, dropPoint);
            collectionViewModelList.Add(collectionViewModel);
            collectionViewModel.ResetContextMenu();

            return true;
        }

        public List<IVenueObject> AddCollection(INodeCollection container, Point location, IVenueElementKey parentKey)
        {
            List<IVenueObject> addedObjects = new List<IVenueObject>();

            _model.Add(container);

            // Add the corresponding View Model                
            IVenueObject viewModel = _vmFactory.Create(container, this);

            // Move to container (e.g. A building) 
            MoveToContainer(container, parentKey, location);
            Add(viewModel, location);
            addedObjects.Add(viewModel);

            return addedObjects;
        }

        public List<IVenueObject> AddDevice(IVenueDevice device, Point location, IVenueElementKey parentKey)
        {
            List<IVenueObject> addedObjects = new List<IVenueObject>();

            _model.InsertDevice(device, parentKey, location.ToDrawingPoint());
            IVenueObject viewModel = _vmFactory.Create(device, this);
            Add(viewModel, location);
            addedObjects.Add(viewModel);
            return addedObjects;
        }

        /// <summary>
        /// Entry point for a user moving a device into a new container
        /// </summary>
        private bool MoveDevicesToNewContainer(IList<IMovable> items, Point dropPoint)
        {
            var selectedItems = items.OfType<IHaveKey<IVenueElementKey>>().ToList();

            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                // The command is recorded before it runs, so a failing Execute leaves an entry in
                // the undo history.
                var cmd = new UndoMoveDevicesToNewContainer(_model, this, LayerKey, selectedItems, dropPoint);
                Caretaker.Instance.Add(cmd);
                return cmd.Execute();
            }
            catch (Exception exception)
            {
                ExceptionTracker.Send(exception);
                return false;
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }


        /// <summary>
        /// Moves devices into a new container
        /// </summary>
        /// <param name="items">The devices to be moved into the container</param>
        /// <param name="dropPoint">The drop point in virtual coordinates</param>
        /// <param name="key">the Key that is to be assigned to the new container</param>
        /// <param name="layerKey">the key of the container that the devices used to be a part of</param>
        /// <returns>The newly created container</returns>
        public IVenueObject DoMoveDevicesToNewContainer(IEnumerable<ISimpleVenueItem> items, Point dropPoint, IVenueElementKey key, IVenueElementKey layerKey)
        {
            // The new container's type is taken from the first item, so items must not be empty;
            // First throws otherwise.
            DeviceContainerType type = items.First().ContainerType;
            INodeCollection nodeCollectionModel = _model.CreateAndAdd(type, key, layerKey);
            ICollectionViewModel coll = _vmFactory.Create(nodeCollectionModel, this) as ICollectionViewModel;
            bool devicesMoved = coll.MoveDevices(items);

            // When the move fails, the container still exists in the model and is returned, but it
            // is not placed on the surface.
            if (devicesMoved)
            {
                MoveToContainer(nodeCollectionModel, layerKey, dropPoint);
                Add(coll, dropPoint);
            }

            TelnetLog.Assert(coll.Key.Equals(nodeCollectionModel.Key));

            return coll;
        }

        private void DropDiscoveredDevice(Point dropPoint, IDiscoveredDeviceModel deviceModel)
        {
            //  This needs to get the productinfo from the discovered device
            QuantityItem<IProductInfo> item = MakeQuantityItemForDevice(deviceModel);
            
            if (item != null)
            {   
                try
                {
                    Caretaker.Instance.IsAutoCompositing = true;
                    // Device refresh is suspended while the discovered device is added, so
                    // refreshes do not run against a half-added device.
                    using (var sa = new SuspendAction(SuspendAction.SuspendActionType.DeviceRefresh))
                    {
                        AddDevicesFromToolbox(item, dropPoint, deviceModel);
                    }
                }
                catch (Exception exception)
                {
                    ExceptionTracker.Send(exception);

                    TeltaNexLog.Log(deviceModel.Address, logType.MessageQueueTimeManager, logCategory.EventCodeUnexpectedEvent, logPriority.HardwareFailure, DateTime.Now,
                        "DropDiscoveredDevice", exception.ToString());
                }
                finally
                {
                    Caretaker.Instance.IsAutoCompositing = false;

                    // The discovered device's state is copied onto the matching venue node even if
                    // the add failed, as long as such a node exists.
                    if (_nodeAggregator != null && _nodeAggregator.VenueNodes != null)
                    {
                        // The cast assumes every venue node is addressable; any other node would
                        // throw here.
                        INode node = _nodeAggregator.VenueNodes.Find(n => ((IAddressableDevice)n).Address.Equals(deviceModel.Address));

                        if (node != null)
                        {
                            node.CurrentDeviceState = deviceModel.DeviceState;
                        }
                    }
                }
            }
        }

        private bool AddRoomFromToolBox(RoomItemViewModel roomItem, Point dropPoint)
        {
            try
            {
                Caretaker.Instance.IsAutoCompositing = true;

                INodeCollection nodeCollectionModel = _model.CreateAndAdd(roomItem.RoomType);

                // The undo action is created before the view model and the move, so the room is
                // recorded for undo as it was just after creation.
                CreateUndoActionForModel(nodeCollectionModel, dropPoint);

                ICollectionViewModel coll = _vmFactory.Create(nodeCollectionModel, this) as ICollectionViewModel;
                Add(coll, dropPoint);

                // The new room is always parented to the active layer, so that layer must provide
                // a key.
                _model.MoveToContainer(nodeCollectionModel.Key, ((IHaveKey<IVenueElementKey>)_layerConductor.ActiveItem).Key, nodeCollectionModel.LocationHint, true);
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }

            return true;
        }

        /// <summary>
        /// Method called from context menu to add a new floor to a building.
        /// </summary>
        public void CreateNewFloor()
        {
            IBuildingModel buildingModel = _layerConductor.ActiveItem as IBuildingModel;
            if (buildingModel != null)
            {
                ((IActivate)_activeDocumentTracker.ActiveDocument).Activate();
                Caretaker.Instance.ExecuteAdd(new UndoAddFloor(_model, this, _vmFactory, _nodeAggregator, buildingModel.Key));
            }
            else
            {
                TelnetLog.Fail("New floor attempted to add to no building");
            }
        }

        public void CreateNewBuilding()
        {
            // With no building yet, the venue is converted to a campus rather than getting a
            // single building added.
            if (_nodeAggregator.DoesAnyVenueBuildingExist)
            {
                Caretaker.Instance.ExecuteAdd(new UndoAddBuliding(_model, this, _vmFactory, _nodeAggregator));
            }
            else
            {
                Caretaker.Instance.ExecuteAdd(new UndoConvertToCampus(_model, this, _vmFactory, _nodeAggregator, _layerConductor));
            }
        }

        /// <summary>
        /// Method that uses copy and paste from the clipboard to duplicat the top level floors of a building.
        /// This is done so that all of the logic for copy and paste automatically applies to duplicating floors.
        /// </summary>
        public void DuplicateFloors()
        {
            IBuildingModel buildingModel = _layerConductor.ActiveItem as IBuildingModel;

            if (buildingModel == null)
            {
                TelnetLog.Fail("Could not find building to duplicate floors on");
                return;
            }

            IBuildingCanvasViewModel buildingViewModel = _deviceScreenManager.FindScreen(new BuildingMultiKey(buildingModel.Key)) as IBuildingCanvasViewModel;

            if (buildingViewModel == null)
            {
                TelnetLog.Fail("Could not find building view to duplicate floors from");
                return;
            }

            // Make building active for copying selected items
            (buildingViewModel as IActivate).Activate();

            using (new DisablingWindowWaitCursor(_events))
            {
                _clipboard.Copy(buildingViewModel);

                // We want to make sure that whatever devices existed on the campus that was
                // cut or copied didn't cause any nodes to be copied.
                ResetOnCutOrCopy();

                // Paste copied items to the current surface
                _clipboard.Paste(this);

                // The system clipboard is cleared so duplicated floors cannot be pasted again from
                // outside this operation.
                System.Windows.Clipboard.Clear();
            }
        }

        /// <summary>
        /// Move a container into a parent if the parent key doesn't match the current parent
        /// </summary>
        /// <param name="model">the model to move</param>
        /// <param name="parentKey">the key of the new parent</param>
        /// <param name="dropPoint">the drop point in Virtual coordinates</param>
        private void MoveToContainer(INodeCollection model, IVenueElementKey parentKey, Point dropPoint)
        {
            // The move happens only when the parent exists in the model and differs from the
            // container's current parent; a container with no parent is never moved here.
            bool isModelFound = parentKey != null && _model.Find(parentKey) != null;// We moved a device into a building or room
            bool isNewParent = model != null && model.Parent != null && !((IHaveKey<IVenueElementKey>)model.Parent).Key.Equals(parentKey);

            if (isModelFound && isNewParent)
            {
                _model.MoveToContainer(model.Key, parentKey, dropPoint.ToDrawingPoint(), false);
            }
        }

        public override void Handle(ModelSupportMessage message)
        {
            //  Handle this specific to a venue
            if (message.Action == SurfaceAction.Remove)
            {
                IVenueElementKey removedDeviceKey = message.Model.Key;

                // SingleOrDefault throws if more than one item shares the key, so item keys must
                // be unique on this surface.
                IVenueObject venueObjectToRemove = Items.SingleOrDefault(o => o.Key.Equals(removedDeviceKey));
                // Only container children are removed here; other removals are left to other
                // handlers.
                if (venueObjectToRemove is IContainerChild)
                {
                    IVenueObject deviceToRemove = venueObjectToRemove;
                    Remove(deviceToRemove, false, false);
                }
            }
            else if (message.Action == SurfaceAction.Add)
            {
                // Devices get a venue view model here; any other added model goes to the base
                // surface handling.
                IVenueDevice venueDeviceModel = message.Model as IVenueDevice;
                if (venueDeviceModel != null)
                {
                    IVenueObject venueObject = _vmFactory.Create(venueDeviceModel, this);
                    Items.Add(venueObject);
                }
                else
                {
                    base.Handle(message);
                }
            }
        }

        public void Handle(ExplorerItemIsMatchChangedMessage message)
        {
            IDeviceViewModel deviceViewModel = FindDevice(message.Node.Key);
            if (deviceViewModel != null)
            {
                deviceViewModel.RaiseIsMatchedChanged();
            }

            UpdateMatchedDeviceCountSubscribers();
        }

        private void UpdateMatchedDeviceCountSubscribers()
        {
            // Subscribers are held weakly, so collected ones drop out here without any explicit
            // unsubscribe.
            IEnumerable<IReceiveDeviceCountUpdates> matchedDeviceCountSubscribers = _matchedDeviceCountSubscribers.Select(x => x.Target).OfType<IReceiveDeviceCountUpdates>();
            
            foreach (IReceiveDeviceCountUpdates subscriber in matchedDeviceCountSubscribers)
            {
                if (subscriber != null)
                {
                    subscriber.DeviceCountChanged(DeviceState.Active, _model.MatchedDeviceCount);
                }
            }
        }

        public void SubscribeForMatchedCount(IReceiveDeviceCountUpdates receiver)
        {
            // A receiver is registered only once, compared through its live weak target.
            if (!_matchedDeviceCountSubscribers.Any(x => Equals(x.Target, receiver)))
            {
                _matchedDeviceCountSubscribers.Add(new WeakReference(receiver));
            }
        }

        public void Handle(ExplorerItemNameChangedMessage message)
        {
            IDeviceViewModel deviceViewModel = FindDevice(message.Key);
            if (deviceViewModel != null)
            {
                deviceViewModel.RaiseNameChanged();
            }
        }

        public void Handle(BLURoutedAudioEvent message)
        {
            var device = FindDevice(message.Key);
            if (device != null)
            {
                device.IsRoutedToBLUSource = message.IsBLUDestination;
            }
        }

        public void Handle(AVBRoutedAudioEvent message)
        {
            var device = FindDevice(message.Key);
            if (device != null)
            {
                device.IsRoutedToAVBSource = message.IsAVBDestination;
            }
        }

        public void Handle(VenueModelKeyChangedMessage message)
        {
            // The device is looked up by its new key, so the model key must already have changed
            // when this message arrives.
            IDeviceViewModel deviceViewModel = FindDevice(message.NewKey);
            if (deviceViewModel != null)
            {
                deviceViewModel.ChangeKey(message);
            }
        }

        /// <summary>
        /// Handles a message indicating that a session in the surface has been saved under a new name, and should therefore
        /// clear its selected items.
        /// </summary>
        /// <param name="message">The message instance</param>
        public virtual void Handle(ISessionChangedMessage message)
        {
            UnselectAll();
        }

        /// <summary>
        /// Handles a message that indicates a change was made to the main mode of operation.
        /// </summary>
        /// <param name="message">The message instance</param>
        public override void Handle(IModeChangedMessage message)
        {
            base.Handle(message);

            //  And there is no current venue layer
            if (message.CallingMode.Equals(RootMainWorkflow.EditVenueSetup) &&
                !(_layerConductor.ActiveItem is IBuildingModel))
            {
                _windowGovernor.Show(this);
            }

            //  If this is the write venue state
            if (_stateMachine.IsInMode(FunctionalityModes.WriteMode))
            {
                NotifyOfPropertyChange(() => IsShowingContainerNames);
                NotifyOfPropertyChange(() => IsShowingDeviceNames);
                NotifyOfPropertyChange(() => IsShowingHiQnetAddresses);
            }

            if (ApplicationState.IsServer == false)
            {
                IEnumerable<INode> devicesInVenue = _nodeAggregator.Root.AllVenueDevices.OfType<INode>();

                var serverDevices = new List<INode>();
                var otherDevices = new List<INode>();

                foreach (INode device in devicesInVenue)
                {
                    if (device is IHiQnetServerDevice)
                    {
                        serverDevices.Add(device);
                    }
                    else
                    {
                        otherDevices.Add(device);
                    }
                }

                // On launch every non-server device subscribes to event log info; in operate mode
                // they unsubscribe only if some server device is online.
                if (_stateMachine.IsInMode(MainWorkflow.LaunchSelected))
                {
                    otherDevices.Apply(x => x.UpdateEventLogInfoSubscriptionState(true));
                }
                else if (_stateMachine.IsInMode(MainWorkflow.OperateSelected))
                {
                    bool anyDevicesOnline = serverDevices.Any(x => x.Online);

                    if (anyDevicesOnline)
                    {
                        otherDevices.Apply(x => x.UpdateEventLogInfoSubscriptionState(false));
                    }
                }
            }
        }

        public void Handle(FileNewEvent message)
        {
            // A new file starts with no copy or cut history, so the next paste is not treated as
            // coming from this surface.
            _isCopiedOrCutFromSameSurface = false;
        }
    }
}
