/*
 * Decides which drag, drop and file operations the venue surface allows, and places discovered
 * devices, discovered collections, toolbox products, rooms and moved objects when they are
 * dropped. HandleDragEnter and HandleDragOver only refuse a drag, by setting Effects to None and
 * Handled. HandleDrop repeats the checks and then routes by payload: a List<object> goes to
 * PerformMultiDragDrop, which places collections first and then single devices, moving
 * _droppedPoint on after each one. Collection and device creation runs through undo records added
 * to Caretaker, with IsAutoCompositing switched on and reset in a finally block, while
 * _dragMousekeyState, captured during the drag, later chooses the left-button or right-button
 * toolbox path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.AVB;
using Utilities;
using Utilities.Adorners;
using Utilities.Canvases;
using Utilities.ViewModels;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Windows.Point;

namespace Venue.ViewModels
{
    /// <summary>
    /// View model for an Venue that uses Venue data;
    /// </summary>
    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel
    {
        /// <summary>
        /// Each read refreshes _selectedDevices from the canvas selection and calls AddVRackDevices
        /// before checking, so reading the property changes the field. Saving is allowed only in
        /// Offline or Online mode, and only when CanSave accepts the selection, which needs exactly
        /// one device that can hold a device file.
        /// </summary>
        public bool CanSaveDeviceFile
        {
            get
            {
                _selectedDevices = ((SelectionCanvas)_canvas).SelectedItems.OfType<IDeviceViewModel>().ToList();
                AddVRackDevices();

                return (_stateMachine.IsInMode(OperatingMode.Offline) || _stateMachine.IsInMode(OperatingMode.Online)) && CanSave(_selectedDevices);
            }
        }

        /// <summary>
        /// An empty selection returns false before the loop. Otherwise every device must pass the
        /// type filter below and be class-compatible with the first device's class name; for
        /// example, two devices where the second one's node rejects the first one's ClassName give
        /// false.
        /// </summary>
        private bool CanOpen(List<IDeviceViewModel> selectedDevices)
        {
            if (_selectedDevices.Count() < 1)
            {
                return false;
            }

            // The first device sets the reference class and is also checked against itself inside
            // the loop.
            IDeviceViewModel deviceToCheck = selectedDevices.First();
            foreach (IDeviceViewModel selectedDevice in selectedDevices)
            {
                INode selectedNode = selectedDevice.Model as INode;
                // Devices with no INode model, Soundweb London nodes, passive or blank devices,
                // VELROVEL NH nodes and nodes without device-file support are all rejected. A single
                // rejected device blocks the whole selection.
                if(selectedNode == null 
                    || selectedDevice.Model is ISoundwebLondonNode 
                    || selectedDevice is IPassiveDeviceViewModel
                    || selectedDevice is IBlankDeviceViewModel
                    || selectedDevice.Model is Foundation.Interfaces.VELROVEL.IAKGNHNode
                    || !selectedNode.SupportsDeviceFiles() 
                    || !selectedNode.IsClassCompatible(deviceToCheck.Model.ClassName))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same type filter as CanOpen but without the class-compatibility test, and needs
        /// a count of exactly one, so two devices that each pass the filter still give false.
        /// </summary>
        private bool CanSave(List<IDeviceViewModel> selectedDevices)
        {
            if (_selectedDevices.Count() != 1)
            {
                return false;
            }

            foreach (IDeviceViewModel selectedDevice in selectedDevices)
            {
                INode selectedNode = selectedDevice.Model as INode;
                if (selectedNode == null
                    || selectedDevice.Model is ISoundwebLondonNode
                    || selectedDevice is IPassiveDeviceViewModel
                    || selectedDevice is IBlankDeviceViewModel
                    || selectedDevice.Model is Foundation.Interfaces.VELROVEL.IAKGNHNode
                    || !selectedNode.SupportsDeviceFiles())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Offline mode is tested first and defers to CanAddNodes. The transitional modes, Online
        /// mode and the conversation-switch workflow state forbid clipboard work. Any other state
        /// allows it.
        /// </summary>
        private bool ClipboardOperationAllowedInCurrentMode
        {
            get
            {
                if (_stateMachine.IsInMode(OperatingMode.Offline))
                {
                    return CanAddNodes;
                }
                if (_stateMachine.IsInMode(OperatingMode.OnlineOffline)
                    || _stateMachine.IsInMode(OperatingMode.OfflineOnline)
                    || _stateMachine.IsInMode(OperatingMode.Online)
                    || _stateMachine.IsInMode(MainWorkflow.ConverstationSwitch))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// All three must hold: access control allows adding nodes, the current level is not root,
        /// building or floor, and the state machine is in Offline mode.
        /// </summary>
        public bool CanAddNodes
        {
            get { return IsAccessControlAddNodesAllowed && !IsOnRootOrBuildingOrFloor && _stateMachine.IsInMode(OperatingMode.Offline); }
        }

        private bool IsAccessControlAddNodesAllowed
        {
            get 
            { 
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // With no current session there is no access-control limit, so adding nodes counts
                // as allowed.
                if (session == null)
                {
                    return true;
                }

                return session.IsAllowedGuiFunction(GuiFunctionIndexes.AddNodes);
            } 
        }

        /// <summary>
        /// Called when the mouse drags within this View Model.
        /// </summary>
        public override void HandleDragEnter(DragEventArgs e)
        {
            // Key state is recorded on every enter and, through HandleDragOver, on every move, so
            // FromToolBox later sees the buttons as they were during the drag.
            _dragMousekeyState = e.KeyStates;
            string dataFormatType;
            // A collection payload that fails CheckCollectionDragDropAllowed has already had
            // Effects set to None by that method. A valid collection falls through with Effects
            // left as they were.
            if (TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, typeof(IDiscoveredCollectionModel).FullName, "VenueExp", out dataFormatType))
            {
                IDiscoveredCollectionModel collectionModel;
                IEnumerable<IDiscoveredDeviceModel> discoveredDevices;
                DeviceContainerType containerType;

                if (!CheckCollectionDragDropAllowed(e, dataFormatType, out collectionModel, out discoveredDevices, out containerType))
                {
                    return;
                }
            }
            // A single discovered device is refused when nodes cannot be added, its class has no
            // product info, its address is locked, or an element with its key is already on the
            // venue.
            if (TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, typeof(IDiscoveredDeviceModel).FullName, "VenueExp", out dataFormatType))
            {
                if( !DragAllowed(e) )
                {
                    return;
                }

                var deviceModel = e.Data.GetData(dataFormatType) as IDiscoveredDeviceModel;
                TelnetLog.Assert(deviceModel != null);

                // The null test comes after the assert so that a failed cast refuses the drag
                // instead of dereferencing null.
                if (deviceModel == null || !CheckProdInfoExists(deviceModel) || IsDeviceLocked(deviceModel.Address) )
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                // An element already registered under this key would be a duplicate, so the drag
                // shows no effect.
                IVenueItem venueItem = _nodeAggregator.GetByElementKey(deviceModel.Key);
                if (venueItem != null)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// True only when the product catalogue resolves the device's class name.
        /// </summary>
        private bool CheckProdInfoExists(IDiscoveredDeviceModel deviceModel)
        {
            return _prodInfo.FindProductClassName(deviceModel.ClassName) != null;
        }

        /// <summary>
        /// Shared gate for the drag and drop paths. When it refuses, it marks the event handled
        /// with no effect, so callers only need to return.
        /// </summary>
        private bool DragAllowed(DragEventArgs e)
        {
            if (!CanAddNodes || IsOnRootOrBuildingOrFloor)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called as the mouse moves over this ViewModel.
        /// </summary>
        public override void HandleDragOver(DragEventArgs e)
        {
            // With Ctrl held and node adding not allowed, the drag is refused here before
            // HandleDragEnter inspects the payload.
            if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey && !CanAddNodes)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            HandleDragEnter(e);
        }

        /// <summary>
        /// Called when the mouse is dropped within this ViewModel.
        /// </summary>
        public override void HandleDrop(DragEventArgs e)
        {
            // When user resources are exhausted, nothing is dropped and the event is left
            // unhandled.
            if (!UserObjectInterop.HaveAvailableUserResources())
            {
                return;
            }

            TelnetLog.Assert(e.Source is System.Windows.IInputElement);

            // The canvas-relative drop position plus OffsetFromOrigin becomes the start point that
            // later placements move on from.
            _droppedPoint = e.GetPosition((IInputElement)_canvas) + OffsetFromOrigin;

            // A List<object> payload means several items were dragged together, and it takes
            // priority over every single-item format.
            List<Object> droppedItems = e.Data.GetData(typeof(List<object>)) as List<object>;

            if (droppedItems != null)
            {
                PerformMultiDragDrop(e, droppedItems);
                return;
            }
            else
            {
                string dataFormatType;
                IDiscoveredCollectionModel collectionModel;
                IEnumerable<IDiscoveredDeviceModel> discoveredDevices;
                DeviceContainerType containerType;

                if (TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, typeof(IDiscoveredCollectionModel).FullName, "VenueExp", out dataFormatType))
                {
                    if (!CheckCollectionDragDropAllowed(e, dataFormatType, out collectionModel, out discoveredDevices, out containerType))
                    {
                        return;
                    }

                    // The collection is placed at the drop point with the devices and container
                    // type that the check resolved.
                    DropDiscoveredCollection(_droppedPoint, collectionModel, discoveredDevices, containerType);
                    _dragMousekeyState = e.KeyStates;
                }
                else if (TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, typeof(IDiscoveredDeviceModel).FullName, "VenueExp", out dataFormatType))
                {
                    if (!DragAllowed(e))
                    {
                        return;
                    }

                    var deviceModel = e.Data.GetData(dataFormatType) as IDiscoveredDeviceModel;
                    TelnetLog.Assert(deviceModel != null);

                    if (deviceModel == null || IsDeviceLocked(deviceModel.Address))
                    {
                        e.Effects = DragDropEffects.None;
                        e.Handled = true;
                        return;
                    }

                    DropDiscoveredDevice(_droppedPoint, deviceModel);
                    _dragMousekeyState = e.KeyStates;
                }
                else
                {
                    // The remaining payload kinds are tried in this order: a toolbox product,
                    // moved objects that are all container children (only without Ctrl), a room,
                    // and moved objects sharing one container type.
                    QuantityItem<IProductInfo> toolboxItem = e.Data.GetData(typeof(QuantityItem<IProductInfo>)) as QuantityItem<IProductInfo>;
                    List<IMovable> movableVenueObject = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
                    RoomItemViewModel building = e.Data.GetData(typeof(RoomItemViewModel)) as RoomItemViewModel;
                    if (toolboxItem != null)
                    {
                        e.Handled = FromToolBox(e, toolboxItem);
                    }
                    else if (movableVenueObject != null && movableVenueObject.Count > 0 &&
                        AreAllContainerChildren(movableVenueObject) &&
                        (e.KeyStates & DragDropKeyStates.ControlKey) != DragDropKeyStates.ControlKey)
                    {
                        // Container children are placed at the top-most drag adorner's location
                        // plus the origin offset, not at the mouse point.
                        var absoluteDropPoint = ((ContentAdorner)_canvas.GetTopMostDragAdorner()).Location +
                                                OffsetFromOrigin;

                        e.Handled = MoveDevicesToNewContainer(movableVenueObject, absoluteDropPoint);
                    }
                    else if (building != null)
                    {
                        e.Handled = AddRoomFromToolBox(building, _droppedPoint);
                    }
                    else if (movableVenueObject != null && AreAllHavingSameContainerType(movableVenueObject))
                    {
                        // Both clipboard flags are forced true only while base.HandleDrop runs, so
                        // the base drop sees a copy or cut from this surface. Their earlier values
                        // are restored afterwards.
                        bool initialCutAndPaste = _isCopiedOrCutFromSameSurface;
                        bool initialCopyFlag = _isCopiedOrCutAfterAppStart;
                        _isCopiedOrCutFromSameSurface = _isCopiedOrCutAfterAppStart = true;
                        base.HandleDrop(e);
                        _isCopiedOrCutFromSameSurface = initialCutAndPaste;
                        _isCopiedOrCutAfterAppStart = initialCopyFlag;
                    }
                }
            }

            // Paths that return early skip this store. Every path that reaches the end records the
            // final key state.
            _dragMousekeyState = e.KeyStates;
        }

        /// <summary>
        /// Any exception is sent to the tracker and logged, not rethrown. The finally block turns
        /// auto-compositing off whether the drops finished or failed.
        /// </summary>
        private void PerformMultiDragDrop(DragEventArgs e, List<Object> droppedItems)
        {
            try
            {
                bool displayWarning = false;
                // Iterating over a copy lets devices that fail the server-add validation be
                // removed from droppedItems without shifting the loop index.
                List<Object> tempObject = droppedItems.ToList();
                for (int i = 0; i < tempObject.Count; i++)
                {
                    var deviceModel = tempObject[i] as IDiscoveredDeviceModel;
                    if (deviceModel != null)
                    {
                        if (!VenueServerHelper.Instance.ValidateAndShowServerAddWarning(deviceModel.ProductInfo.NodeClassID))
                        {
                            displayWarning = true;
                            droppedItems.Remove(tempObject[i]);
                        }
                        // This is checked for every discovered device, so the options are shown
                        // once for each device whose class counts as AVB-compatible.
                        if(EthernetAVUtilities.IsAVBCompatibleDevice(deviceModel.ProductInfo.NodeClassID))
                        {
                            EthernetAVUtilities.ShowAVBVenueOptions();
                        }
                    }
                }
                // One restriction dialog covers all removed devices, however many there were.
                if (displayWarning)
                {
                    TeltaNexCommon.ShowContrioServerAddRestrictionDialog();
                }

                // Collections are placed before individual devices, so devices that belong in a
                // container can be matched against what already exists.
                Caretaker.Instance.IsAutoCompositing = true;
                ProcessCollectionDrops(e, droppedItems);
                ProcessIndividualDrops(e, droppedItems);
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                EventLog.TeltaNexLog.Log(0, logType.Error, logCategory.General, logPriority.Normal, DateTime.Now, "PerformMultiDragDrop", ex.ToString());
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Places each collection at _droppedPoint and then moves the point on: beside the placed
        /// collection when Find locates it by key, otherwise 300 units to the right, so a start of
        /// (100, 50) becomes (400, 50) for the next one. The first refused drag or invalid
        /// collection ends the loop, and later collections are not placed.
        /// </summary>
        private void ProcessCollectionDrops(DragEventArgs e, List<Object> droppedItems)
        {
            foreach (IDiscoveredCollectionModel discoveredColleciton in droppedItems.OfType<IDiscoveredCollectionModel>())
            {
                if (!DragAllowed(e))
                {
                    return;
                }

                IEnumerable<IDiscoveredDeviceModel> deviceModels = null;
                DeviceContainerType containerType = DeviceContainerType.Unspecific;

                if (discoveredColleciton == null || discoveredColleciton.Container.Children.Count == 0 || !CheckContainerValid(discoveredColleciton, out deviceModels, out containerType))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                DropDiscoveredCollection(_droppedPoint, discoveredColleciton, deviceModels, containerType);
                var venueObject = Find(discoveredColleciton.Key);
                if (venueObject != null)
                {
                    _droppedPoint = GetNextAvailablePositionVenueObject(venueObject); 
                }
                else
                {
                    _droppedPoint = new Point(_droppedPoint.X + 300, _droppedPoint.Y);
                }
               
            }
        }

        /// <summary>
        /// The out values are reset first, so a refusal always leaves null and Unspecific. On
        /// success the collection, its devices and the resolved container type are the inputs
        /// DropDiscoveredCollection needs.
        /// </summary>
        private bool CheckCollectionDragDropAllowed(DragEventArgs e, string dataFormatType, out IDiscoveredCollectionModel collectionModel, out IEnumerable<IDiscoveredDeviceModel> discoveredDevices, out DeviceContainerType containerType)
        {
            collectionModel = null;
            discoveredDevices = null;
            containerType = DeviceContainerType.Unspecific;

            if (!DragAllowed(e))
            {
                return false;
            }
            collectionModel = e.Data.GetData(dataFormatType) as IDiscoveredCollectionModel;
            if (collectionModel == null || collectionModel.Container.Children.Count == 0 || !CheckContainerValid(collectionModel, out discoveredDevices, out containerType))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the container through an undo record, then creates each device inside it and
        /// matches it to its discovered node right after insertion. The point parameter shadows the
        /// _droppedPoint field, so the field is not moved here. Without a parent key, the active
        /// layer's key is used.
        /// </summary>
        public void DropDiscoveredCollection(Point _droppedPoint, IDiscoveredCollectionModel collectionModel, IEnumerable<IDiscoveredDeviceModel> discoveredDevices, DeviceContainerType containerType, IVenueElementKey parentContainerKey=null)
        {
            int pos = 0;
            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                var undo = new UndoAddCollection(collectionModel.Key, _droppedPoint, this, collectionModel.Name, containerType, parentContainerKey ?? _layerConductor.ActiveItem.Key);
                Caretaker.Instance.Add(undo);
                undo.Execute();
                
                foreach (var discoveredDevice in discoveredDevices.OrderBy(model => model.VenueData.ContainerPositionAttribute))
                {
                    // Devices are sorted by their stored container position, but pos++ hands out
                    // consecutive slots: stored positions 2, 5 and 7 land in slots (0,0), (1,0)
                    // and (2,0).
                    var undoCid = new UndoCreateAndInsertDevice(new System.Drawing.Point(pos ++, 0), discoveredDevice.ProductInfo, collectionModel.Key, discoveredDevice.Address, discoveredDevice.Name, Model);
                    Caretaker.Instance.Add(undoCid);
                    undoCid.Execute();

                    //match after device is added.
                    MatchDiscoveredDroppedDevice(discoveredDevice.Address);
                }

            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Creates only the empty container, with the same undo record, parent-key default and
        /// auto-compositing handling as the overload that also adds devices.
        /// </summary>
        public void DropDiscoveredCollection(Point _droppedPoint, IDiscoveredCollectionModel collectionModel, DeviceContainerType containerType, IVenueElementKey parentContainerKey=null)
        {
            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                var undo = new UndoAddCollection(collectionModel.Key, _droppedPoint, this, collectionModel.Name, containerType, parentContainerKey ?? _layerConductor.ActiveItem.Key);
                Caretaker.Instance.Add(undo);
                undo.Execute();
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Places discovered devices one at a time, skipping locked ones and ones already on the
        /// venue. A device whose container type matches a container remembered earlier in this call
        /// that still has room goes into that container; any other device is dropped at
        /// _droppedPoint. The result lists each device view model that Find could locate after its
        /// drop.
        /// </summary>
        private IList<IMovable> ProcessIndividualDrops(DragEventArgs e, List<Object> droppedItems)
        {
            var addedDevices = new List<IMovable>();
            var tempCollectionList = new List<ContainerViewModel>();
            foreach (var discoveredDevice in droppedItems.OfType<IDiscoveredDeviceModel>())
            {
                if (!DragAllowed(e))
                {
                    // When a drag is refused, the loop stops and returns the devices placed so
                    // far.
                    return addedDevices;
                }

                if (discoveredDevice == null || IsDeviceLocked(discoveredDevice.Address) )
                {
                    continue;
                }

                IVenueItem venueItem = _nodeAggregator.GetByElementKey(discoveredDevice.Key);
                if (venueItem != null)
                {
                    continue;
                }

                var containerVenueItem = FindCollectionForDevice(tempCollectionList, discoveredDevice);
                if (containerVenueItem != null)
                {
                    // The device goes through the container's own toolbox path as a quantity item
                    // built from it, with its creation settings when it carries any.
                    containerVenueItem.FromToolBox(e, MakeQuantityItemForDevice(discoveredDevice), null, discoveredDevice as IDiscoveredDeviceWithCreationSettings);
                }
                else
                {
                    DropDiscoveredDevice(_droppedPoint, discoveredDevice);
                }
                _dragMousekeyState = e.KeyStates;
                var discoveredDeviceViewModel = Find(discoveredDevice.Key) as IDeviceViewModel;
                if (discoveredDeviceViewModel != null)
                {
                    addedDevices.Add((IMovable)discoveredDeviceViewModel);
                }

                // For a device in a gridded collection, the next point is taken beside that
                // parent, and a parent that was just created is remembered so later devices of its
                // type can fill it. Otherwise the point goes beside the device, or 300 units right
                // if the device was not found.
                if (discoveredDeviceViewModel != null && discoveredDeviceViewModel.Model.Parent is IGriddedNodeCollection)
                {
                    if (containerVenueItem == null)
                    {
                        var collectionViewModel = Find(discoveredDeviceViewModel.Model.Parent.Key) as ContainerViewModel;
                        if (collectionViewModel != null)
                        {
                            tempCollectionList.Add(collectionViewModel);
                        }
                    }
                    _droppedPoint = GetNextAvailablePositionVenueObject(discoveredDeviceViewModel != null ? Find(discoveredDeviceViewModel.Model.Parent.Key) : null);
                }
                else
                {
                    _droppedPoint = discoveredDeviceViewModel != null ? GetNextAvailablePositionVenueObject(discoveredDeviceViewModel) : new Point(_droppedPoint.X + 300, _droppedPoint.Y);                    
                }

             }

            return addedDevices;
        }

        /// <summary>
        /// Returns the first remembered container whose type equals the device product's container
        /// type and that holds fewer than MAX_COLLECTION_SIZE items. For example, if the only match
        /// is already full, the result is null and the device gets a fresh drop.
        /// </summary>
        private ContainerViewModel FindCollectionForDevice(List<ContainerViewModel> collections, IDiscoveredDeviceModel item)
        {
            foreach (ContainerViewModel vm in collections)
            {
                if (item.ProductInfo.ContainerType.Equals(vm.ContainerType) && vm.Items.Count < MAX_COLLECTION_SIZE)
                {
                    return vm;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Match discovered nodes with venuenodes in the database
        /// </summary>
        private void MatchDiscoveredDroppedDevice(ushort nodeID)
        {
            // The device address is used as the lookup key. The assert flags a device that was not
            // created, and the null check skips matching in that case.
            IAddressableDevice venueNode = _nodeAggregator.GetByHiQnetAddress(nodeID);
            TelnetLog.Assert(venueNode != null);

            if (venueNode != null)
            {
                ContainerViewModel.MatchAddressableDevicePreserveName(_nodeAggregator, venueNode);
            }
        }

        /// <summary>
        /// An empty device list fails with a logged failure. The container type comes from the
        /// first device's venue data, or from its product info when that is Unspecific. A Rack5U
        /// needs exactly three devices, so two or four fail. In Offline mode a device whose address
        /// already belongs to a venue node fails the check, and in any mode a locked device does.
        /// </summary>
        public bool CheckContainerValid(IDiscoveredCollectionModel collectionModel, out IEnumerable<IDiscoveredDeviceModel> discoveredDevices, out DeviceContainerType containerType)
        {
            containerType = DeviceContainerType.Unspecific;
            discoveredDevices = GetDiscoveredDeviceModelsFromCollectionModel(collectionModel);
            if (discoveredDevices.Count() == 0)
            {
                TelnetLog.Fail("no devices in dragged container");
                return false;
            }

            IDiscoveredDeviceModel firstDeviceModel = discoveredDevices.First();
            containerType = firstDeviceModel.VenueData.ContainerType != DeviceContainerType.Unspecific ? firstDeviceModel.VenueData.ContainerType : firstDeviceModel.ProductInfo.ContainerType;
            if (containerType == DeviceContainerType.Rack5U && discoveredDevices.Count() != 3)
            {
                return false;
            }

            if (_stateMachine.IsInMode(OperatingMode.Offline) && IsConflictingNodeIDDrop(discoveredDevices))
            {
                return false;
            }

            if( AreAnyDevicesLocked( discoveredDevices ) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops at the first locked address. An empty sequence gives false.
        /// </summary>
        private bool AreAnyDevicesLocked( IEnumerable<IDiscoveredDeviceModel> discoveredDevices )
        {
            foreach( var discoveredDevice in discoveredDevices )
            {
                if( IsDeviceLocked( discoveredDevice.Address ) )
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsDeviceLocked( ushort nodeID )
        {
            return _nodeAggregator.IsDeviceLocked( nodeID );
        }

        /// <summary>
        /// True as soon as one discovered address already resolves to a node on the venue. An empty
        /// sequence gives false.
        /// </summary>
        public bool IsConflictingNodeIDDrop(IEnumerable<IDiscoveredDeviceModel> discoveredDevices)
        {
            foreach (IDiscoveredDeviceModel discoveredDevice in discoveredDevices)
            {
                INode node = _nodeAggregator.GetByHiQnetAddress(discoveredDevice.Address);
                if (node != null)
                {
                    return true;
                }
            }
            return false;
        }

        private IEnumerable<IDiscoveredDeviceModel> GetDiscoveredDeviceModelsFromCollectionModel(IDiscoveredCollectionModel collectionModel)
        {
            return ContainerViewModel.GetDiscoveredDeviceModelsFromCollectionModel(collectionModel);
        }

        /// <summary>
        /// Routes on the key state captured during the drag. A right-button drop opens the drop
        /// context menu and reports handled, and a left-button drop adds devices at _droppedPoint
        /// and returns that result. Any other state, including a button combined with a modifier
        /// key, does nothing and still reports handled.
        /// </summary>
        private bool FromToolBox(DragEventArgs dragEventArgs, QuantityItem<IProductInfo> toolboxItem)
        {
            if (toolboxItem != null)
            {
                switch (_dragMousekeyState)
                {
                    case DragDropKeyStates.RightMouseButton:
                        OnRightClickDrop(dragEventArgs, toolboxItem);
                        break;
                    case DragDropKeyStates.LeftMouseButton:
                        return AddDevicesFromToolbox(toolboxItem, _droppedPoint);
                }
            }
            return true;
        }

        /// <summary>
        /// The menu is built on first use and then reused, and the toolbox item is stored in its
        /// Tag. The event is marked handled even if no menu could be built.
        /// </summary>
        private void OnRightClickDrop(DragEventArgs e, QuantityItem<IProductInfo> toolboxItem)
        {
            if (toolboxItem != null)
            {
                if (_rightClickDragContextMenu == null)
                {
                    BuildRightClickDragContextMenu();
                }

                if (_rightClickDragContextMenu != null)
                {
                    _rightClickDragContextMenu.Tag = toolboxItem;
                    _rightClickDragContextMenu.StaysOpen = true;
                    _rightClickDragContextMenu.IsOpen = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds a new SearchSupportProvider on every call, from the canvas, the current Scale and
        /// this view model, and lets it decide the match.
        /// </summary>
        public bool ItemMatch(ISurfaceObject item, string searchTerm, bool matchCase)
        {
            SearchSupportProvider searchSupportProvider = new SearchSupportProvider(_canvas, Scale, this);
            return searchSupportProvider.ItemMatch(item, searchTerm, matchCase);
        }
    }
}
