/*
 * Adds devices and containers to the venue surface from the toolbox, creates and moves node
 * collections, and deletes or removes venue objects. AddDevicesFromToolbox wraps a request in an
 * undo object and runs it through the Caretaker with auto-compositing switched on.
 * DoAddDevicesFromToolbox does the creation itself. Container products go through AddDevices to
 * the speaker or rack helpers, and plain devices are created one per unit of quantity and placed
 * together. Delete and RemoveElements gather items and container children, filter devices through
 * CanRemoveDevice and hand them to _deleteContainer. Remove tears down children, model, factory
 * registration and the Items entry, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using PMComponents;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, IFindDevice
    {
        #region implementing IFindDevice


        /// <summary>
        /// Returns false for a null toolbox item or any exception, and otherwise returns whatever
        /// the Caretaker's MultiTierAddThenExecute reports for the undo object.
        /// </summary>
        public bool AddDevicesFromToolbox(IDeviceToolboxItem toolboxItem, Point dropPoint, IDiscoveredDeviceModel discoveredDeviceModel = null)
        {
            // The assertion is followed by a runtime check, so a null item is logged and rejected
            // rather than dereferenced below.
            TelnetLog.Assert(toolboxItem != null);

            if (toolboxItem == null)
            {
                TeltaNexLog.Log(new NullReferenceException(), "The attempted device addition could not be found");
                return false;
            }

            // A discovered device that can make its own creation settings takes precedence.
            // Otherwise a non-blank name alone becomes SimpleDeviceCreationSettings, and with
            // neither the settings stay null.
            var discoveredDevice = discoveredDeviceModel as IDiscoveredDeviceWithCreationSettings;
            IDeviceCreationSettings creationSettings = null;

            if (discoveredDevice != null)
            {
                creationSettings = discoveredDevice.MakeDeviceCreationSettings();
            }
            else if (discoveredDeviceModel != null && !String.IsNullOrWhiteSpace(discoveredDeviceModel.Name))
            {
                creationSettings = new SimpleDeviceCreationSettings { Name = discoveredDeviceModel.Name };
            }

            // Product and quantity are packed together so the undo object carries the whole
            // request as one value.
            var item = new QuantityItem<IProductInfo>(toolboxItem.ProductInfo)
            {
                Quantity = toolboxItem.ProductQuantity
            };

            // The undo captures the model, this surface, the layer key and the creation settings
            // along with the request, so it can act without the caller.
            var undo = new UndoAddDevicesFromToolbox(_model, this, item, dropPoint, LayerKey, creationSettings);

            try
            {
                // Auto-compositing is on only while this call runs; the finally block switches it
                // off again even when an exception escapes.
                Caretaker.Instance.IsAutoCompositing = true;
                return Caretaker.Instance.MultiTierAddThenExecute(undo);
            }
            catch (Win32Exception)
            {
                // A Win32Exception only returns false: it is not reported and the undo stack is
                // kept, unlike the general catch below.
                return false;
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(string.Format("{0}{1}\n\n{2}", "The following unexpected failure occured.", "The undo stack will be cleared.", ex));
                // After an unexpected failure the undo history is wiped, as the logged message
                // announces.
                Caretaker.Instance.Clear();
                return false;
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Returns the created view models, or null when any container addition fails. The keys
        /// list is indexed per unit of quantity for composite containers and for passive devices,
        /// so it must hold at least Quantity entries there. Non-composite containers use only
        /// keys[0].
        /// </summary>
        public List<IVenueObject> DoAddDevicesFromToolbox(QuantityItem<IProductInfo> toolboxItem, Point dropPoint
            , IList<IVenueElementKey> keys, IVenueElementKey containerKey, ref IDeviceCreationSettings creationSettings)
        {
            var product = toolboxItem.Data;
            // The wait cursor lives until the using block ends, which covers every return path
            // below.
            using(new WaitCursor())
            {
                BusyState.SetBusy();
                // Products whose container type is in the supported set are built as containers
                // through AddDevices rather than as loose devices.
                if (TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(product.ContainerType))
                {
                    var nodeCollectionList = new List<IVenueObject>();
                    var actualItem = toolboxItem;

                    // if the V Rack is assigned and the Virtual Rack elements are available add them from toolbox
                    var isVItem = (product.IsComposite && product.ChildDevices != null && product.ChildDevices.Count > 0);

                    if (isVItem)
                    {
                        // One composite is added per unit, each with its own key. For example,
                        // quantity 3 uses keys[0], keys[1] and keys[2]. After each, the drop point
                        // moves to the next free position after the last container added.
                        for (var i = 0; i < toolboxItem.Quantity; i++)
                        {
                            if (!AddDevices(product, nodeCollectionList, dropPoint, keys[i], containerKey, actualItem, ref creationSettings))
                            {
                                // A failure part way through returns null, so containers added in
                                // earlier iterations are not reported to the caller.
                                return null;
                            }

                            TelnetLog.Assert(nodeCollectionList.Count > 0);
                            // to add subsequent r racks in v rack
                            dropPoint = GetNextAvailablePositionForVRack(nodeCollectionList[nodeCollectionList.Count - 1] as ContainerViewModel);
                        }
                        return nodeCollectionList;
                    }
                    // not to be added if element is not VRack  || V rack is not supported
                    return AddDevices(product, nodeCollectionList, dropPoint, keys[0], containerKey, actualItem, ref creationSettings)
                        ? nodeCollectionList
                        : null;
                }
                // Each slot holds the view model of one created device and is filled in loop
                // order.
                var deviceList = new IVenueObject[toolboxItem.Quantity];             

                // The margins will store the maximum horizontal and vertical margins for the device's region of influence
                // This will insure that the placement strategy works if the Based on Region of Influence technique is chosen
                Vector margins = new Vector(0, 0);
                for (int i = 0; i < toolboxItem.Quantity; i++)
                {
                    // The same creation settings, and so the same requested name, are passed for
                    // every unit of the quantity.
                    var name = creationSettings == null ? null : creationSettings.Name;
                    // The device is created with no container position and with the item's start
                    // node address; placement happens later through Add.
                    var device = _model.CreateAndInsertDevice(product, containerKey, null, toolboxItem.StartNodeAddress, name, creationSettings);
                    var key = device as IModifyKey;

                    // apply the passive devices Venue Element Key accordingly.
                    if (product.IsPassive && keys[i] != null && key != null)
                    {
                        // The model's key entry is changed first and then the device object's own
                        // key, so that both agree on keys[i].
                        bool success = _model.ChangeElementKey(device.Key, keys[i]);
                        key.SetKey(keys[i]);
                        
                        // Ensure success.  This is likely never to happen.
                        TelnetLog.Assert(success);
                    }

                    // The factory builds the view model with this surface as its owner.
                    deviceList[i] = _vmFactory.Create(device, this);

                    IDeviceViewModel deviceViewModel = deviceList[i] as IDeviceViewModel;
                    if (deviceViewModel != null)
                    {
                        // Update the device view model margins
                        Size currentMargins = deviceViewModel.VenuePlacementMargin;
                        // Width and height maxima are tracked independently. For example, margins
                        // of 2×5 and 4×1 give a vector of (4, 5).
                        if (currentMargins.Width > margins.X)
                        {
                            margins.X = currentMargins.Width;
                        }
                        if (currentMargins.Height > margins.Y)
                        {
                            margins.Y = currentMargins.Height;
                        }
                    }
                }
                // All devices are placed in one call at the drop point using the largest margins
                // and the current viewport.
                Add(deviceList, dropPoint, Utilities.Canvases.PlacementStrategy.BasedOnValue, margins, ViewPort);
                return deviceList.ToList();                
            }
        }

        /// <summary>
        /// Returns false when there is no collection factory, or when the product is neither a
        /// speaker nor a rack or vertical rack. On success the collection view model, assigned by
        /// reference in a helper, is appended to the list and the document is marked dirty.
        /// </summary>
        public bool AddDevices(IProductInfo productInfo, IList<IVenueObject> collectionViewModelList, Point dropPoint, IVenueElementKey key, IVenueElementKey containerKey, QuantityItem<IProductInfo> actualItem, ref IDeviceCreationSettings creationSettings, bool suppressReAdrressing = false, bool addSpeakersToEmptyArrayFromLAC = false)
        {
            if (_collectionFactory == null)
            {
                return false;
            }
            // The shared factory's product name is set before either helper runs.
            _collectionFactory.ProductName = productInfo.ProductName;

            // The preference container may not implement IPMSupportOptions, in which case null is
            // passed on to the helpers.
            IPMSupportOptions prefContainer = _prefContainer as IPMSupportOptions;
            ICollectionViewModel collectionViewModel = null;
            bool addedElements = false;

            // The speaker test by product name comes first, so a speaker product takes the speaker
            // path whatever its container type.
            if (SpeakerModel.IsSpeaker(productInfo.ProductName))
            {
                addedElements = AddSpeakersFromToolBox(productInfo, collectionViewModelList, dropPoint, key,
                    containerKey, actualItem, ref creationSettings, suppressReAdrressing, prefContainer,
                    ref collectionViewModel, addSpeakersToEmptyArrayFromLAC);
            }
            else if (productInfo.ContainerType == DeviceContainerType.Rack || productInfo.ContainerType == DeviceContainerType.VerticalRack)
            {
                addedElements = AddRackFromToolBox(productInfo, dropPoint, key, containerKey, actualItem,
                    ref creationSettings, prefContainer, ref collectionViewModel);
            }

            if (!addedElements)
            {
                return false;
            }
            
            // DoAddDevicesFromToolbox reads the last entry of this list to compute the next drop
            // point for composites.
            collectionViewModelList.Add(collectionViewModel);
            Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.ManuallyAdded);
            return true;
        }


        /// <summary>
        /// Checks to handle if the user wants to add a node collection to the root or 
        /// in an existing container for pm.
        /// </summary>
        /// <param name="containerKey">Containing device</param>
        /// <param name="containerType">Container type</param>
        /// <param name="key">Device venue key</param>
        /// <param name="startname">Given container name</param>
        /// <param name="dropPoint">location to drop the collection in venue</param>
        /// <returns>the new collection at the root, otherwise the existing container</returns>
        public INodeCollection CollectionModel(IVenueElementKey containerKey, DeviceContainerType containerType, IVenueElementKey key, string startname, Point dropPoint)
        {
            // When the container is not the root, the existing collection is returned and nothing
            // is created; type, key, name and drop point are then ignored.
            if (!object.Equals(containerKey, NodeCollectionManager.Instance.RootNodeCollection.Key))
            {
                return NodeCollectionManager.Instance.GetByElementKey(containerKey) as INodeCollection;
            }
            // At the root a new collection is created. MoveToContainer then moves it only if its
            // parent differs from containerKey.
            var collection = _model.CreateAndAdd(containerType, key, containerKey, startname);
            MoveToContainer(collection, containerKey, dropPoint);
            return collection;
        }
        /// <summary>
        /// Checks to handle if the user wants to add a node collection's view model to the root or 
        /// in an existing container for pm.
        /// </summary>
        /// <param name="containerKey">Containing device</param>
        /// <param name="collectionModel">The node collection model</param>
        /// <param name="dropPoint">location to drop the collection in venue</param>
        /// <returns>corresponding node collection view model</returns>
        public ICollectionViewModel CollectionViewModel(IVenueElementKey containerKey, INodeCollection collectionModel, Point dropPoint)
        {
            // A non-root container yields its existing view model from Find; only at the root is a
            // new view model created and placed.
            if (!object.Equals(containerKey, NodeCollectionManager.Instance.RootNodeCollection.Key))
            {
                return Find(containerKey) as ICollectionViewModel;
            }
            var collectionViewModel = _vmFactory.Create(collectionModel, this) as ICollectionViewModel;
            Add(collectionViewModel, dropPoint);
            return collectionViewModel;
        }

        /// <summary>
        /// Creates one copy of the device in every aliased array of a
        /// CircuitableGriddedNodeCollection. Address 0 means unaddressed; otherwise the address
        /// rises by one per alias and drops to 0 on a conflict, after which every later alias also
        /// gets 0. For example, with address 10 and two aliases, the first alias gets 10; if 11
        /// conflicts, the second gets 0.
        /// </summary>
        public void AddDeviceToAliases(IVenueDevice device, NodeCollection collection, ushort address = 0)
        {
            var alias = collection as CircuitableGriddedNodeCollection;
            // The orientation is read before the null check, which is harmless because
            // GetHouseOrientation maps null to Unspecified.
            HouseOrientation parentOrientation = GetHouseOrientation(alias);

            if (alias == null || alias.AliasedArrays.Count == 0)
            {
                return;
            }

            foreach (var n in alias.AliasedArrays)
            {
                // If an orientation change is needed, use the reverse of normal positioning.
                var data = VenueDataHelpers.Populate(n, device.LocationHint, GetHouseOrientation(n) != parentOrientation);
                // The copy takes its position from the device's location hint within alias n,
                // mirrored when n's orientation differs from the parent's.
                var aliasedDevice = _model.CreateAndInsertDevice(device.ProductInfo, n.Key, data.ContainerPosition, address, null, null);
                _vmFactory.Create(aliasedDevice, this);
                n.Add(aliasedDevice);

                if (address != 0)
                {
                    address++;

                    // Implement auto-complete addressing but only when addresses are already used and we are on same amp
                    if (NodeCollectionManager.Instance.DoesAddressConflictExist(new List<ushort> { address }))
                    {
                        address = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Anything that is not a CircuitableGriddedNodeCollection, including null, reports
        /// Unspecified.
        /// </summary>
        private static HouseOrientation GetHouseOrientation(IVenueItem item)
        {
            HouseOrientation orientation = HouseOrientation.Unspecified;
            CircuitableGriddedNodeCollection collection = item as CircuitableGriddedNodeCollection;

            if (collection != null)
            {
                orientation = collection.AssociatedRackOrientation;
            }

            return orientation;
        }

        /// <summary>
        /// Maps an item to its speaker container kind. An array with an inverted Y axis gives Right
        /// when stacked on end and Reverse otherwise. A non-inverted array gives Left when stacked
        /// on end and Line otherwise. A DistributedFill gives Fill, and anything else gives
        /// Undefined.
        /// </summary>
        private static SpeakerContainers GetModelContainer(IVenueItem vi)
        {
            var myArray = vi as PMArrayModel;

            SpeakerContainers container;
            if (myArray != null)
            {
                var array = myArray;

                if (array.InvertYAxis)
                {
                    container = array.IsStackedOnEnd ? SpeakerContainers.Right : SpeakerContainers.Reverse;
                }
                else
                {
                    container = array.IsStackedOnEnd ? SpeakerContainers.Left : SpeakerContainers.Line;
                }
            }
            else
            {
                var fill = vi as DistributedFill;

                container = (fill == null) ? SpeakerContainers.Undefined : SpeakerContainers.Fill;
            }

            return container;
        }
        /// <summary>
        /// The factory's speaker container kind is updated, when a factory exists, before the array
        /// collection is created. The model is returned, not the view model placed on the surface.
        /// </summary>
        public INodeCollection DoAddStack(string name, Point dropPoint, IVenueElementKey containerKey, SpeakerContainers speakerContainers)
        {
            if (_collectionFactory != null)
            {
                _collectionFactory.SpeakerContainers = speakerContainers;
            }
            var collection = _model.CreateAndAdd(DeviceContainerType.Array, null, containerKey, name);
            var surfaceObject = _vmFactory.Create(collection, this);
            Add(surfaceObject, dropPoint);

            return collection;
        }
        public void AddControl(IVenueObject obj, Point location = default(Point))
        {
            Items.Add(obj);
        }

        /// <summary>
        /// Moves the devices into a new container of the first one's kind, keyed key, in the layer;
        /// the container is placed at the drop point only when the devices moved.
        /// </summary>
        public IVenueObject DoMoveDevicesToNewContainer(IEnumerable<ISimpleVenueItem> items, Point dropPoint, IVenueElementKey key, IVenueElementKey layerKey)
        {
            // The new container takes the first item's container type, so the sequence must not be
            // empty: First throws otherwise.
            INodeCollection nodeCollectionModel = _model.CreateAndAdd(items.First().ContainerType, key, layerKey);
            ICollectionViewModel coll = _vmFactory.Create(nodeCollectionModel, this) as ICollectionViewModel;
            // The container is moved and placed on the surface only if MoveDevices succeeds, but
            // the view model is returned either way.
            if (coll.MoveDevices(items))
            {
                MoveToContainer(nodeCollectionModel, layerKey, dropPoint);
                Add(coll, dropPoint);
            }
            return coll;
        }

        private bool MoveDevicesToNewContainer(IEnumerable<IMovable> items, Point dropPoint)
        {
            // Only items that carry a venue element key are passed to the undo; other movables are
            // dropped.
            var keys = items.OfType<IHaveKey<IVenueElementKey>>().ToList();
            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                var undo = new UndoMoveDevicesToNewContainer(_model, this, LayerKey, keys, dropPoint);
                // The undo is recorded before it executes, so it stays in the Caretaker even when
                // Execute returns false.
                Caretaker.Instance.Add(undo);
                return undo.Execute();
            }
            catch (Exception ex) // if anything fails in Execute()
            {
                // Failures are reported and return false, but unlike AddDevicesFromToolbox the
                // undo stack is not cleared here.
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(ex.ToString());
                return false;
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        private void DisableWaitCursor(DisablingWindowWaitCursor disableWindow)
        {
            if (disableWindow != null)
            {
                disableWindow.Dispose();
            }
        }

        /// <summary>
        /// Raise NotifyOfProperty Change for relevant buttons to update their button
        /// </summary>
        public void NotifyRibbonButtons()
        {
            NotifyOfPropertyChange(() => CanDisconnectChannels);
            NotifyOfPropertyChange(() => CanOpenAddAmplifiers);
            NotifyOfPropertyChange(() => CanAmplifySelection);
            NotifyOfPropertyChange(() => CanSetSpeakerTunings);
            NotifyOfPropertyChange(() => CanGoOnline);
            NotifyOfPropertyChange(() => ShowBandpasses);
            // Online control mode properties are refreshed along with the ribbon flags.
            NotifyOnlineControlModes();
        }


        #endregion

        private void MoveToContainer(INodeCollection model, IVenueElementKey parentKey, Point dropPoint)
        {
            // Nothing moves when the parent key is null or unknown to the model, when the
            // collection is null or has no parent, or when it already sits under parentKey.
            var moveDevice = parentKey != null && _model.Find(parentKey) != null;
            var hasDifferentParent = model != null && model.Parent != null && !model.Parent.Key.Equals(parentKey);
            if (!moveDevice || !hasDifferentParent)
                return;

            _model.MoveToContainer(model.Key, parentKey, dropPoint.ToDrawingPoint(), false);
        }

        /// <summary>
        /// Collects selected top-level items and the selected direct children of containers, one
        /// level deep. Devices are kept only when CanRemoveDevice allows it, and everything else is
        /// kept. A confirmation appears if anything remains, and answering No cancels. With nothing
        /// to delete no dialog appears, but the empty list is still passed on.
        /// </summary>
        public override void Delete()
        {
            var nonDevicesList = new List<IVenueObject>();

            // Get the items we want to delete.
            foreach (var item in Items)
            {
                if (item.IsSelected)
                {
                    nonDevicesList.Add(item);
                }

                var container = item as IContainerViewModel;
                if (container != null)
                {
                    foreach (var child in container.Children)
                    {
                        var selectableChild = child as ISelectable;
                        if (selectableChild != null && selectableChild.IsSelected)
                        {
                            nonDevicesList.Add(child as IVenueObject);
                        }
                    }
                }
            }

            bool showWarning = false;
            var selectable = new List<IVenueObject>();
            // Devices are only deleted if they can be removed; all other items are deleted.
            foreach (var element in nonDevicesList)
            {
                var viewModel = element as IDeviceViewModel;
                if (viewModel != null)
                {
                    var device = viewModel.Model;
                    if (CanRemoveDevice(device))
                    {
                        selectable.Add(element);
                        showWarning = true;
                    }
                }
                else
                {
                    selectable.Add(element);
                    showWarning = true;
                }
            }

            if (showWarning == true)
            {
                var dialogResult = WPFMessageBox.Show("Delete Selected Items", "Delete operation cannot be undone.\nContinue?",
                    WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
                if (dialogResult == WPFMessageBoxResult.No)
                {
                    return;
                }
            }

            // A false result from the delete container stops here, skipping the base delete and
            // the ribbon notifications.
            if (!_deleteContainer.DeleteElementsWithGroups(selectable, this))
            {
                return; // No need to do logging here as it is Logged in delete container class;
            }

            // Perform base delete.
            base.Delete();

            // Notify Ribbon.
            NotifyOfPropertyChange(() => CanSetSpeakerTunings);
            NotifyOfPropertyChange(() => CanGoOnline);
            NotifyRibbonButtons();
        }

        /// <summary>
        /// This method is a last line of defense to kill a venue object.
        /// It is the most thorough way to remove a venue object from the PM Venue.
        /// </summary>
        /// <param name="viewModel">The view model to remove from the Venue</param>
        /// <param name="removeChildren">True to remove children, false to keep children</param>
        /// <param name="removeModel">True to remove the model of the view model, false to keep the model intact</param>
        public void Remove(IVenueObject viewModel, bool removeChildren = true, bool removeModel = true)
        {
            // Recursively remove all children.
            if (removeChildren)
            {
                var collection = viewModel as ICollectionViewModel;
                if (collection != null)
                {
                    // Children are copied first so the iteration does not depend on
                    // collection.Items while the recursive calls remove objects. They are removed
                    // last to first.
                    var children = new List<IVenueObject>(collection.Items);
                    for (int i = (children.Count - 1); i >= 0; i--)
                    {
                        var child = children[i];
                        // The recursive call uses the default flags, so child models are removed
                        // even when this call was made with removeModel false.
                        Remove(child);
                    }
                }
            }

            // Make sure that we are removing the venue object from the selected items.
            base.UnselectOnly(viewModel);

            // Remove the model if instructed.
            if (removeModel)
            {
                // The model is removed by key, so the view model's Key must still be valid at this
                // point.
                _model.Remove(viewModel.Key);
            }

            // Release the view model itself and dispose resources.
            _vmFactory.Release(viewModel);
            // The view model is released from the factory and taken out of Items before it is
            // disposed.
            Items.Remove(viewModel);
            viewModel.Dispose();

            // The base surface removal runs last, after the view model has already been disposed.
            base.Remove(viewModel);
        }

        /// <summary>
        /// Rooms are checked before collections because a room view model is also handled as a
        /// collection elsewhere. Rooms and collections get undo records executed through the
        /// Caretaker. Simple objects get only the base removal, and everything else goes through
        /// Remove with no undo entry.
        /// </summary>
        protected void RemoveWithUndo(IVenueObject viewModel)
        {
            // Rooms Need Special Undo/Redo
            var roomObject = viewModel as IRoomViewModel;
            if (roomObject != null)
            {
                // The direct cast throws if a room's model is not an IRoomModel.
                var roomModel = (IRoomModel)roomObject.Model;
                Caretaker.Instance.ExecuteAdd(new UndoRemoveRoom(roomModel, viewModel.Key, this));
                return;
            }
            if (viewModel is ICollectionViewModel)
            {
                Caretaker.Instance.ExecuteAdd(new UndoRemoveCollection(viewModel.Key, viewModel.Location, this));
                return;
            }
            if (viewModel is ISimpleObject)
            {
                base.Remove(viewModel);
                return;
            }

            Remove(viewModel);
        }

        /// <summary>
        /// Each element is added along with its container's direct children. Device children are
        /// added only when removable, and all other children, including device view models with a
        /// null model, are always added. There is no confirmation or selection filter, and the base
        /// removal runs whatever DeleteElementsWithGroups returns.
        /// </summary>
        public override void RemoveElements(List<IVenueObject> elements)
        {
            List<IVenueObject> selectable = new List<IVenueObject>();
            foreach (var element in elements)
            {
                // Add the element.
                selectable.Add(element);

                // Figure out if we are a container and add the children if we are
                var container = element as IContainerViewModel;
                if (container != null)
                {
                    foreach (var child in container.Children)
                    {
                        var device = child as IDeviceViewModel;
                        if (device != null && device.Model != null)
                        {
                            var venueDevice = device.Model as IVenueDevice;
                            if (venueDevice != null && CanRemoveDevice(venueDevice))
                            {
                                selectable.Add(child as IVenueObject);
                            }
                        }
                        else
                        {
                            selectable.Add(child as IVenueObject);
                        }
                    }
                }
            }
            _deleteContainer.DeleteElementsWithGroups(selectable, this);

            // If we have selected elements, remove those.
            base.RemoveElements(selectable);
            // The local list is emptied after the base call has used it.
            selectable.Clear();
            NotifyOfPropertyChange(() => CanSetSpeakerTunings);
        }

        public IVenueObject FindAtRoot(IVenueElementKey key)
        {
            // Only top-level items are searched. A missing key gives null, and SingleOrDefault
            // throws if two root items share the key.
            return Items.SingleOrDefault((vm) => vm.Key.Equals(key));
        }

        /// <summary>
        /// Depth-first search that checks each item before its children and returns the first
        /// match. A null key or item list gives null.
        /// </summary>
        private IVenueObject FindItem(IVenueElementKey key, IEnumerable<IVenueObject> items)
        {
            if (key == null || items == null)
            {
                return null;
            }

            foreach(var item in items)
            {
                if (item != null && item.Key.Equals(key))
                {
                    return item;
                }

                var container = item as IHaveVenueObjectChildren;
                if (container != null)
                {
                    var containedFound = FindItem(key, container.VenueObjectChildren);
                    if (containedFound != null)
                    {
                        return containedFound;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Devices become node mementos, and collections become room or collection mementos
        /// depending on whether they are rooms. Anything else is handled by the base surface.
        /// </summary>
        protected override ISerializable GetModel(IVenueObject viewModel)
        {
            var device = viewModel as IDeviceViewModel;
            var collection = viewModel as ICollectionViewModel;
            if (device != null)
            {
                return new NodeMemento(device.Model);
            }
            if (collection != null)
            {
                var room = collection as IRoomViewModel;
                return (room == null) ? new CollectionMemento(collection.Model) : new RoomMemento(collection.Model);
            }

            return base.GetModel(viewModel);
        }
    }
}
