/*
 * Pastes, deletes and adds venue objects on the venue surface, and records undo steps through
 * Caretaker. Pasted devices are grouped by container type: groups of a supported type are packed
 * into newly created containers on the active layer, and the rest go straight into Items. Deletion
 * is blocked in the Offline and Online modes. It separates partition buttons from other selected
 * leaf items, saves the AVB stream mapping for undo when needed, removes the items, and closes
 * VELROVEL screens when the device check allows it. Most mutating methods set
 * Caretaker.Instance.IsAutoCompositing to true while they work and reset it to false afterwards,
 * and the clipboard capability properties gate the base checks by the current mode.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using Foundation.Interfaces.Venue;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using Utilities.Canvases;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
	public partial class VenueViewModel : Surface<IVenueObject>,
		IVenueViewModel,
		IHandle<ModelSupportMessage>,
		INotifyOfMatchedDeviceCount,
		IFindDevice,
		IReapOnlyOnApplicationClose,
		IHaveDefaultState,
		IHandle<ExplorerItemIsMatchChangedMessage>,
		IWindowViewModel,
		IHandle<BLURoutedAudioEvent>,
		IHandle<AVBRoutedAudioEvent>,
		IHandle<ExplorerItemNameChangedMessage>,
		IVenueDisplayOptions,
		IHandleDrop,
		IDependency,
		IStreamXml,
		IHandle<VenueModelKeyChangedMessage>,
		IHandle<ISessionChangedMessage>,
		IHandle<FileNewEvent>,
		IHandle<LocateStateChangedMessage>,
		IHandle<DeviceAssociationChangedEvent>,
		IVenueViewInfo,
		IHaveDockingPrecedence,
		IDeviceFileIO,
		IGuardDeviceFileIO,
		IVenueViewModelUndo,
		IHandle<HUBSelectionChangedEvent>
	{
        /// <summary>
        /// Modes of the venue surface: Offline and Online (design and live), and Setup and Start,
        /// in which device files may be opened.
        /// </summary>
        public enum Venue
        {
            Offline,
            Online,
            Setup,
            Start,
        }

        /// <summary>
        /// Returns the view models now on the surface because of the paste. For supported container
        /// types these are the new containers, not the devices themselves, and the result is a
        /// fresh set copied from the accumulated one.
        /// </summary>
        HashSet<IVenueObject> PasteDevices(IList<IDeviceViewModel> devices)
        {
            var devicesGrouped = devices.GroupBy(vm => vm.ContainerType)
                .Select(g => new {Type = g.Key, Devices = g.Select(d => d)});
            var pastedVenueObjects = new HashSet<IVenueObject>();
            foreach (var deviceGroup in devicesGrouped)
            {
                if (Utilities.TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(deviceGroup.Type))
                {
                    var newlyAddedContainers = new List<ICollectionViewModel>();
                    // Devices are ordered by descending address from NodeCollectionManager, so
                    // higher addresses are offered to each new container first.
                    AddContainerWithDevices(deviceGroup.Type,
                        deviceGroup.Devices.OrderByDescending(vm => NodeCollectionManager.Instance.GetAddressFromKey(vm.Key)).ToList(),
                        newlyAddedContainers);

                    pastedVenueObjects.UnionWith(newlyAddedContainers);
                }
                else
                {
                    var venueElementKeys = deviceGroup.Devices.Select(d => d.Key);                   
                    // The undo entry is recorded from the device keys before the devices are added
                    // to Items.
                    Caretaker.Instance.Add(new UndoAddDeviceViewModels(this, venueElementKeys));
                    Items.AddRange(deviceGroup.Devices);                    
                    pastedVenueObjects.UnionWith(deviceGroup.Devices);
                }
            }
            return new HashSet<IVenueObject>(pastedVenueObjects);
        }

        /// <summary>
        /// Creates one container for the given type and moves into it every device it accepts,
        /// removing each moved device from the shared list and disposing its view model. When the
        /// container refuses a device and devices remain, it recurses to create another container
        /// for what is left. All new containers are collected in newlyAddedContainers, and nested
        /// ones are added to the surface before their caller's container.
        /// </summary>
        void AddContainerWithDevices(DeviceContainerType type, IList<IDeviceViewModel> devices, IList<ICollectionViewModel> newlyAddedContainers)
        {
            // Without an active layer the container is created with a null parent key.
            IVenueElementKey nullableParentKey = null;
            
            if(_layerConductor.ActiveItem != null)
            {
                nullableParentKey = _layerConductor.ActiveItem.Key;
            }
            INodeCollection containerModel = _model.CreateAndAdd(type, null, nullableParentKey);
            var containerVM = _vmFactory.Create(containerModel, this) as ICollectionViewModel;
            newlyAddedContainers.Add(containerVM);
            // The container sits at the top-left of the devices still in the list. For devices at
            // (40,10) and (20,30), it goes to (20,10).
            containerVM.Location = GetPasteLocation(devices);
            MoveToActiveLayerAndAddUndo(containerModel, containerVM.Location);

            
            // The loop runs over a copy because moved devices are removed from the list, and
            // removing items from a List while enumerating it throws.
            var devicesToRemove = new List<IDeviceViewModel>(devices);

            foreach (var item in devicesToRemove)
            {
                if (containerVM.CanAdd(item))
                {
                    // A recursive call may already have moved and removed this device, so the
                    // Contains check keeps it from being moved twice.
                    if (devices.Contains(item))
                    {
                        _model.MoveToContainer(item.Key, containerModel.Key);
                        devices.Remove(item);
                        item.Dispose();
                    }
                }
                else if (devices.Count > 0)
                {
                    AddContainerWithDevices(type, devices, newlyAddedContainers);
                }
            }

            Add(containerVM);
        }

        

        /// <summary>
        /// X and Y are minimised separately, so the point need not match any device. Enumerable.Min
        /// throws on an empty sequence, so at least one device must be passed.
        /// </summary>
        System.Windows.Point GetPasteLocation(IList<IDeviceViewModel> devices)
        {
            var minX = devices.Min(d => d.Location.X);
            var minY = devices.Min(d => d.Location.Y);
            return new System.Windows.Point(minX, minY);
        }

        /// <summary>
        /// True means the callers may close all VELROVEL screens. The check runs only when the
        /// venue holds more than one device, and it returns on the first IAKG4 node that settles
        /// the answer.
        /// </summary>
        bool CheckVELROVELDeviceConfiguration()
        {
            // With one device or none, or with no aggregator or root, the method returns true
            // straight away.
            if (_nodeAggregator != null && _nodeAggregator.Root != null &&
                _nodeAggregator.Root.AllVenueDevices != null && _nodeAggregator.Root.AllVenueDevices.Count > 1)
            {
                foreach (var _device in _nodeAggregator.Root.AllVenueDevices)
                {
                    if (_device is IAKG4Node)
                    {
                        var _nonHub = _device as IAKGNHNode;
                        var _hubNode = _device as IAKGHubNode;

                        if (_nonHub != null)
                        {
                            // The hub is looked up among all venue devices by matching
                            // INode.Address to the associated hub address. A node at that address
                            // that is not a hub also gives null here.
                            var connectedHub =
                                _nodeAggregator.Root.AllVenueDevices.Where(node => node is INode && (node as INode).Address == _nonHub.AssociatedHubAddress).FirstOrDefault() as IAKGHubNode;

                            if (connectedHub != null)
                            {
                                // Slot IDs start at 0, so the device is still assigned to that
                                // hub when any of its slots holds it.
                                if (connectedHub.SlotItems.Any(d => d.Device == _device))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // A missing hub at the associated address settles the answer as
                                // true. A hub that exists but does not hold this device lets the
                                // loop go on.
                                return true;
                            }
                        }

                        // Hubs at address 0 are skipped. The first other hub decides the result:
                        // false if any slot holds a device, true if all are empty.
                        if (_hubNode != null && _hubNode.Address != 0)
                        {
                            var hubInUse = _hubNode.SlotItems.Any(i => i.Device != null);

                            if (hubInUse)
                            {
                                return false;
                            }

                            return true;
                        }
                    }
                }
            }
            return true;
        }

        public override void Delete()
        {
            // Delete does nothing in these two modes.
            if (_stateMachine.IsInMode(Venue.Offline) || _stateMachine.IsInMode(Venue.Online))
            {
                return;
            }
            
            if(_partitionHelper.DoesSelectionContainPartitions(SelectedLeafItems))
            {
                DeletePartitionsAndSelectedItemsSeparately();
            }
            else
            {
                // Only this branch wraps the deletion in a suspended batch, which ends when the
                // using block disposes it.
                using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.All))
                {
                    DeleteSelectedSurfaceItems(SelectedLeafItems);
                }
            }
        }

        /// <summary>
        /// Partition buttons in the selection go to the partition removal service, and the
        /// remaining leaf items are deleted as usual, all while auto-compositing is on.
        /// </summary>
        private void DeletePartitionsAndSelectedItemsSeparately()
        {
            Caretaker.Instance.IsAutoCompositing = true;
            var partitionButtonsToRemove = SelectedLeafItems.OfType<IQSurfacePartitionButtonViewModel>().ToList();
            _partitionRemovalService.RemovePartitions(partitionButtonsToRemove);
            // Except removes the partition buttons so they are not deleted a second time by the
            // general path.
            DeleteSelectedSurfaceItems(SelectedLeafItems.Except(partitionButtonsToRemove).ToList());
            Caretaker.Instance.IsAutoCompositing = false;
       }

        private void DeleteSelectedSurfaceItems(List<IVenueObject> selectedLeafItems)
        {
            Caretaker.Instance.IsAutoCompositing = true;

            // The AVB undo command is built before RemoveElements so it can capture the mapping
            // while the selected items still exist.
            var structureChanged = false;
            // The constructor sets structureChanged through out. The AVB stream mapping is saved
            // for undo only when deleting the selection changes it.
            var avbUndoCommand = new WiringUI.UndoSaveAVBStreamsMapping(selectedLeafItems, _deviceScreenManager,
                out structureChanged);
           
            if (structureChanged)
            {
                Caretaker.Instance.ExecuteAdd(avbUndoCommand);
            }
           
            RemoveElements(selectedLeafItems);
            

            _events.Publish(new NotifyClipboardMessages());
            
            // The VELROVEL check runs after removal, so it sees only the devices that remain.
            if (CheckVELROVELDeviceConfiguration())
            {
                _deviceScreenManager.CloseAllVELROVELScreens();
            }

            Caretaker.Instance.IsAutoCompositing = false;
        }

        /// <summary>
        /// Unselects the items first. While the application is newing, every item is removed
        /// directly, without undo and without checking CanDelete. Otherwise only items whose
        /// CanDelete is true are removed, with undo, and the rest stay. The finally block resets
        /// auto-compositing even when a removal throws.
        /// </summary>
        public override void RemoveElements(List<IVenueObject> items)
        {
            UnselectItems(items);
            try
            {
                Caretaker.Instance.IsAutoCompositing = true;
                items.ForEach(venueObject =>
                  {
                      if (_applicationVM.IsNewing)
                      {
                          Remove(venueObject, true, true);
                      }
                      else if (venueObject.CanDelete)
                      {
                          RemoveWithUndo(venueObject);
                      }
                  });
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        public override void OnContextMenuOpened(ContextMenuEventArgs e)
        {
            // Items are cleared before the base class repopulates them, so entries from an earlier
            // opening do not pile up.
            ContextMenuItems.Clear();

            base.OnContextMenuOpened(e);

            // add container specific menu items
            if (!IsOnRootOrBuildingOrFloor && CanAddNodes)
            {
                var allProducts = _productExplorer.Items;
                var products = allProducts.OfType<IProductExplorerItem>().ToList();
                PopulateContextMenu(products);
            }

            if (_stateMachine.IsInMode(MainWorkflow.Venue))
            {
                // In the venue workflow, if neither the surface's items nor any selected item's
                // menu has an executable command, the event is marked handled.
                if (!ContextMenuItems.Any(x => x.Command.CanExecute(e.OriginalSource)))
                {
                    bool any = SelectedLeafItems.OfType<IHaveContextMenu>().Any(x => x.ContextMenuItems.Any(y => y.Command != null && y.Command.CanExecute(x)));
                    if (!any)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
        protected override void CreateSurfaceObject(object t)
        {
			// Without available user resources nothing is created. A t that is not a QuantityItem
			// of IProductInfo reaches AddDevicesFromToolbox as null.
			if (!UserObjectInterop.HaveAvailableUserResources())
				return;

            AddDevicesFromToolbox(t as QuantityItem<IProductInfo>, _contextMenuOpenLocation);
        }

        /// <summary>
        /// Wraps a device or a collection model in the matching memento, sets its state from the
        /// model, and builds a view model from it. Other model kinds add nothing. Only device view
        /// models get an UndoAddDeviceViewModels entry, while collections are added without one.
        /// </summary>
        public void AddElementFromStream(IVenueItem model)
        {
            TelnetLog.Assert(model != null);
            IVenueDevice device = model as IVenueDevice;
            INodeCollection collection = model as INodeCollection;

            IMemento memento = null;

            try
            {
                Caretaker.Instance.IsAutoCompositing = true;

                if (device != null)
                {
                    memento = new NodeMemento(device);
                }
                else if (collection != null)
                {
                    memento = new CollectionMemento(collection);
                }
                
                IVenueObject viewModel = null;

                if (memento != null)
                {
                    memento.SetState(model);
                    viewModel = MakeViewModel(memento as System.Runtime.Serialization.ISerializable);

                    List<IVenueElementKey> listOfAddedViewModelKeys = new List<IVenueElementKey>();
                    listOfAddedViewModelKeys.Add(viewModel.Key);
                    if (viewModel is IDeviceViewModel)
                    {
                        Caretaker.Instance.Add(new UndoAddDeviceViewModels(this, listOfAddedViewModelKeys));
                    }

                    Add(viewModel);
                }
            }
            finally 
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }
        
        void ElementMoved(IVenueItem item, IVenueElementKey source, IVenueElementKey destination, System.Drawing.Point location)
        {
            // SingleOrDefault throws if two items share the key.
            var surfaceObject = Items.SingleOrDefault(vm => vm.Key.Equals(item.Key));

            if (surfaceObject != null)
            {
                var destinationModel = _model.Find(destination);
                // A move to a different destination that is not a layer takes the object off this
                // surface. A move within the same parent, or onto a layer, only repositions it by
                // converting the drawing point to a WPF point.
                if (source != destination && !(destinationModel is ILayer))
                {
                    Items.Remove(surfaceObject);
                }
                else
                {
                    surfaceObject.Location = new System.Windows.Point(location.X, location.Y);
                }
                surfaceObject.ResetContextMenu();
            }
            // The canvas deselects by key even when no surface object matched.
            if (_canvas != null) 
				_canvas.DeselectItemByKey(item.Key);
        }


		#region implemented abstract members of Surface
		public string WorkGroup
		{ get { return ""+(char)92; } }

		protected override System.Collections.Generic.IList<System.Type> AcceptedModelTypes
		{
			get
			{
				// A new list is built on every read.
				return new List<Type>
				{ 
                    typeof(IResizableModel), 
                    typeof(INodeMemento), 
                    typeof(ICollectionMemento) 
                };
			}
		}

		protected override ISupportSimpleModels ModelSupport
		{
			get
			{
				return _model;
			}
		}

		#endregion
		#region publics

		public IVenueModel Model
		{ get { return _model; } }

        protected override IVenueElementKey LayerKey
        {
            get 
            {
                // Falls back to the base layer key when no layer is active.
                if (_layerConductor.ActiveItem != null)
                    return _layerConductor.ActiveItem.Key;
                else
                    return base.LayerKey;
            }
        }

        /// <summary>
        /// Calls Equals on the active item, so it needs an active layer. IsOnRootOrBuildingOrFloor
        /// depends on it too.
        /// </summary>
        protected bool IsOnRoot
        {
            get { return _layerConductor.ActiveItem.Equals(_nodeAggregator.Root); }
        }

        protected bool IsOnBuildingOrFloor
        {
            get { return IsOnBuilding || _layerConductor.ActiveItem is IRoomCollectionModel; }
        }

        protected bool IsOnBuilding
        {
            get { return _layerConductor.ActiveItem is IBuildingModel; }
        }

        protected bool IsOnRootOrBuildingOrFloor
        {
            get { return IsOnRoot || IsOnBuildingOrFloor; }
        }

        public bool IsMainActiveDocument { get { return _activeDocumentTracker.ActiveDocument == this; } }

        /// <summary>
        /// Starts from the selected items. Each selected container that has selected children is
        /// replaced by those children, added in ascending X order. For a container C whose children
        /// A (x=50) and B (x=10) are both selected, C is dropped and B, then A, are appended. A
        /// container with no selected child stays in the list.
        /// </summary>
        protected override List<IVenueObject> SelectedLeafItems
        {
            get
            {
                List<IVenueObject> selectedObjects = new List<IVenueObject>(SelectedItems);

                foreach (var selectedObject in SelectedItems)
                {
                    var venueObjectCollection = selectedObject as IHaveVenueObjectChildren;
                    if (venueObjectCollection != null)
                    {
                        var venueObjectChildren = venueObjectCollection.VenueObjectChildren.OrderBy(itm => itm.Location.X).ToList();
                        
                        foreach (IVenueObject venueObjectChild in venueObjectChildren)
                        {
                            if ((venueObjectChild).IsSelected)
                            {
                                selectedObjects.Remove(venueObjectCollection);
                                selectedObjects.Add(venueObjectChild);
                            }
                        }
                    }
                }
                return selectedObjects;
            }
        }
        #endregion

        public override bool CanAdd
        {
            get { return base.CanAdd && ClipboardOperationAllowedInCurrentMode; }
        }

        public override bool CanCopy
        {
            get { return base.CanCopy && ClipboardOperationAllowedInCurrentMode; }
        }

        public override bool CanPaste
        {
            get { return base.CanPaste && ClipboardOperationAllowedInCurrentMode; }
        }

        public override bool CanDelete
        {
            // Because && binds tighter than ||, IsDeleteOfOtherStuffAllowed alone enables delete,
            // whatever the other three checks say.
            get { return base.CanDelete && ClipboardOperationAllowedInCurrentMode && ParentsAllowTheirChildrenToBeDeleted || IsDeleteOfOtherStuffAllowed; }
        }

        /// <summary>
        /// Each distinct parent that is a node collection must accept removing the whole selected
        /// set, including items from other parents. The projection is lazy and is evaluated again
        /// for each container. An empty selection yields true.
        /// </summary>
        public bool ParentsAllowTheirChildrenToBeDeleted 
        {
            get
            {
                var itemsToDelete = SelectedItems.Select(x => _model.Find(x.Key));
                var containers = itemsToDelete.Select(x => x.Parent).Distinct().OfType<INodeCollection>();
                
                foreach (var container in containers) 
                {
                    if (!container.CanRemoveItems(itemsToDelete))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsDeleteOfOtherStuffAllowed
        {
            get
            {
                return _stateMachine.IsInMode(Venue.Offline) && _roomCombineExplorerMediator.IsCombinableGroupSelectedInExplorer;    
            }
        }

        public bool CanOpenDeviceFile
        {
            get
            {
                // The getter has side effects: it refreshes _selectedDevices from the canvas
                // selection and calls AddVRackDevices before deciding.
                _selectedDevices = _canvas.SelectedItems.OfType<IDeviceViewModel>().ToList();
               
                AddVRackDevices();

                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // A missing session counts as access granted.
                var hasAccessToEditDevice = session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.CanOpenDeviceFile);
               
                if (hasAccessToEditDevice)
                {
                    // Even with access, device files open only in the Setup or Start mode, and
                    // then only if CanOpen accepts the gathered devices.
                    if (_stateMachine.IsInMode(Venue.Setup) || _stateMachine.IsInMode(Venue.Start))
                    {
                        return CanOpen(_selectedDevices);
                    }
                }
                return false;
            }
        }
    }
}
