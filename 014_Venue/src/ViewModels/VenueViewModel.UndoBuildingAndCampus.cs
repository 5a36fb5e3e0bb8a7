/*
 * Provides two undoable commands for the venue surface. The first adds a new building that holds a
 * ground floor with one room. The second wraps every item of the active layer into a new building
 * and floor, and makes that building the active layer. Each Execute creates model elements, builds
 * their view models through the factory and nests them with MoveToContainer, then stores the keys
 * it got back so a later Execute passes those same keys into the create calls. Unexecute removes
 * the building view model; the campus command first moves its recorded items and partition panels
 * back under the root.
 */
#region

using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Utilities;
using Utilities.ViewModels;
using ICommand = Foundation.ICommand;

#endregion

namespace Venue.ViewModels
{
    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel
    {
        #region Undo Command Classes
        internal class UndoAddBuliding : ICommand
        {
            private readonly IVenueModel _venueModel;
            private readonly VenueViewModel _venueViewModel;
            private readonly IVenueViewModelFactory _vmFactory;
            private readonly INodeAggregator _nodeAggregator;

            /// <summary>
            /// Null until the first Execute, then filled from the created elements and passed back
            /// into the create calls on each redo.
            /// </summary>
            private IVenueElementKey _buildingKey;
            private IVenueElementKey _floorKey, _roomKey;

            public UndoAddBuliding(IVenueModel venueModel, VenueViewModel venueViewModel, IVenueViewModelFactory vmFactory, INodeAggregator nodeAggregator)
            {
                _venueModel = venueModel;
                _venueViewModel = venueViewModel;
                _vmFactory = vmFactory;
                _nodeAggregator = nodeAggregator;
            }

            public bool Execute()
            {
                var building = _venueModel.CreateAndAddBuilding(RoomTypes.MainBlock, (int)_venueViewModel.GridSize, _buildingKey);
                _buildingKey = building.Key;

                var floor = _venueModel.CreateAndAddRoomCollection(RoomTypes.MainBlock, _floorKey);
                _floorKey = floor.Key;

                var room = _venueModel.CreateAndAdd(RoomTypes.MainBlock, _roomKey);
                _roomKey = room.Key;

                // Marks the new floor as the building's ground floor; the floor is nested under
                // the building further down.
                building.GroundFloorKey = floor.Key;

                var buildLocation = General.ToWindowsPoint(building.LocationHint);

                // Put new buildings to the right of existing
                if (_venueViewModel.Items.OfType<IBuildingViewModel>().Any())
                {
                    // The new building goes two grid cells right of the rightmost building, level
                    // with the highest top: with GridSize 10, a largest Right of 300 and a
                    // smallest Top of 50 give (320, 50). Without existing buildings the model's
                    // location hint is used.
                    var buildingRects = _venueViewModel.Items.OfType<IBuildingViewModel>().Select(x => x.RectangleBounds);

                    var maxRight = buildingRects.Max(x => x.Right);
                    var minTop = buildingRects.Min(y => y.Top);

                    buildLocation = new Point(_venueViewModel.GridSize * 2 + maxRight, minTop);
                }

                // The room sits two grid cells in from its hint, so a hint of (0,0) with GridSize
                // 10 gives (20,20).
                var roomLocation = General.ToWindowsPoint(room.LocationHint);
                roomLocation.X += _venueViewModel.GridSize * 2;
                roomLocation.Y += _venueViewModel.GridSize * 2;

                var roomVm = _vmFactory.Create(room, _venueViewModel);
                var floorVm = _vmFactory.Create(floor, _venueViewModel);
                var buildingVm = _vmFactory.Create(building, _venueViewModel);

                // View models are added room, floor, building, with the floor at the default
                // point; only after that is the model nesting done, room into floor, then floor
                // into building, each keeping its own location hint.
                _venueViewModel.Add(roomVm, roomLocation);
                _venueViewModel.Add(floorVm, default(Point));
                _venueViewModel.Add(buildingVm, buildLocation);

                _venueModel.MoveToContainer(room.Key, floor.Key, room.LocationHint, false);
                _venueModel.MoveToContainer(floor.Key, building.Key, floor.LocationHint, false);

                // Leaves the new building as the only selection and zooms out just enough to show
                // it.
                _venueViewModel.SelectOnly(buildingVm);
                _venueViewModel.MinimalZoomOutToFit();

                return true;
            }

            public bool Unexecute()
            {
                // Undo looks up the building by its stored key and removes only its view model,
                // with both flags set.
                var buildingVm = _venueViewModel.Find(_buildingKey);
                _venueViewModel.Remove(buildingVm, true, true);

                return true;
            }
        }

        internal class UndoConvertToCampus : ICommand
        {
            private readonly IVenueModel _venueModel;
            private readonly VenueViewModel _venueViewModel;

            private readonly IVenueViewModelFactory _vmFactory;
            private readonly INodeAggregator _nodeAggregator;
            private readonly ILayerConductor _layerConductor;

            private readonly ICombinableRoomManager _combinableRoomManager;
            private readonly IPartitionManager _partitionManager;
            private readonly IPartitionButtonTracker _partitionButtonTracker;

            /// <summary>
            /// Keys of the created building, floor and optional room, kept for redo like those of
            /// the add-building command.
            /// </summary>
            private IVenueElementKey _buildingKey, _floorKey, _roomKey;
            /// <summary>
            /// Items moved under the new floor; Unexecute moves exactly these back to the root.
            /// </summary>
            private List<IVenueElementKey> _itemKeys;
            /// <summary>
            /// Partition panel models moved under the floor; Unexecute also moves these back to the
            /// root.
            /// </summary>
            private List<IVenueElementKey> _partitionKeys;

            public UndoConvertToCampus(IVenueModel venueModel, VenueViewModel venueViewModel, IVenueViewModelFactory vmFactory, INodeAggregator nodeAggregator, ILayerConductor layerConductor)
            {
                _venueModel = venueModel;
                _venueViewModel = venueViewModel;
                _vmFactory = vmFactory;
                _nodeAggregator = nodeAggregator;
                _layerConductor = layerConductor;

                // The partition-related managers come from the IoC container rather than the
                // constructor.
                _combinableRoomManager = IoC.Get<ICombinableRoomManager>();
                _partitionManager = IoC.Get<IPartitionManager>();
                _partitionButtonTracker = IoC.Get<IPartitionButtonTracker>();
            }

            public bool Execute()
            {
                // Set when the layer had no rooms, so the room created for it is left out of
                // _itemKeys and the partition lookup.
                var addedRoom = false;

                var roomVMs = _venueViewModel.Items.OfType<IRoomViewModel>().ToList();

                // Min below needs at least one room, since Min on an empty sequence throws, so an
                // empty layer first gets a room offset two grid cells from its hint.
                if (!roomVMs.Any())
                {
                    addedRoom = true;
                    var room = _venueModel.CreateAndAdd(RoomTypes.MainBlock, _roomKey);
                    _roomKey = room.Key;

                    var roomLocation = General.ToWindowsPoint(room.LocationHint);
                    roomLocation.X += _venueViewModel.GridSize * 2;
                    roomLocation.Y += _venueViewModel.GridSize * 2;

                    var roomVm = _vmFactory.Create(room, _venueViewModel);
                    _venueViewModel.Add(roomVm, roomLocation);

                    roomVMs = _venueViewModel.Items.OfType<IRoomViewModel>().ToList();
                }

                // The floor and building both sit at the top-left of all room bounds, with the two
                // minima taken on their own: lefts 40 and 100 with tops 80 and 30 give (40, 30).
                var left = roomVMs.Select(r => r.RectangleBounds.Left).Min();
                var top = roomVMs.Select(r => r.RectangleBounds.Top).Min();
                var floorWindowLocation = new Point(left, top);

                var floor = _venueModel.CreateAndAddRoomCollection(RoomTypes.MainBlock, _floorKey);
                _floorKey = floor.Key;

                var building = _venueModel.CreateAndAddBuilding(RoomTypes.MainBlock, (int)_venueViewModel.GridSize, _buildingKey);
                _buildingKey = building.Key;

                // The floor is nested under the building before any items are moved into the
                // floor.
                _venueModel.MoveToContainer(floor.Key, building.Key, floor.LocationHint, false);
                building.GroundFloorKey = floor.Key;

                _itemKeys = new List<IVenueElementKey>();
                var vmItemKeys = _venueViewModel.GetActiveLayerItems();
                // Every active-layer item is moved under the floor, but an added room is not
                // recorded, so undo does not move it back to the root.
                foreach (var vmItemKey in vmItemKeys)
                {
                    if (!addedRoom || !vmItemKey.Key.Equals(_roomKey))
                        _itemKeys.Add(vmItemKey.Key);

                    // Reparent to floor
                    _venueModel.MoveToContainer(vmItemKey.Key, floor.Key, _venueModel.Find(vmItemKey.Key).LocationHint, false);
                }

                // Both view models get the same location, set before they are added at the default
                // point.
                var floorVm = _vmFactory.Create(floor, _venueViewModel) as IRoomCollectionViewModel;
                floorVm.Location = floorWindowLocation;

                var buildingVm = _vmFactory.Create(building, _venueViewModel) as IBuildingViewModel;
                buildingVm.Location = floorWindowLocation;

                _venueViewModel.Add(floorVm, default(Point));
                _venueViewModel.Add(buildingVm, default(Point));

                // Keep the PartitionButtons in sync:
                // parent all the partitionable panels to new floor as well
                var partitionableModels = new List<IResizableModel>();

                IEnumerable<ICombinableGroup> combinedGroups;
                // Finds the combinable groups of the recorded rooms.
                combinedGroups = combinedGroups = _combinableRoomManager.GetGroupsFromRooms(new HashSet<IVenueElementKey>(_itemKeys));
                foreach (var group in combinedGroups)
                {
                    // Each partition of a group leads to its button through QButtonKey; the
                    // dictionary indexer throws if the key is missing. Contains keeps each panel
                    // model once even when several partitions share it.
                    var allPartitions = _partitionManager.Partitions.Values.Where(x => x.CombinableGroupKey.Equals(group.ID));
                    foreach (var partition in allPartitions)
                    {
                        var partitionButton = _partitionButtonTracker.KeysToPartitionButtons[partition.QButtonKey];
                        if (!partitionableModels.Contains(partitionButton.Model))
                            partitionableModels.Add(partitionButton.Model);
                    }
                }

                _partitionKeys = new List<IVenueElementKey>();

                foreach (var partitionableModel in partitionableModels)
                {
                    _partitionKeys.Add(partitionableModel.Key);
                    // Panels go under the floor so partition buttons stay with the rooms they
                    // split.
                    _venueModel.MoveToContainer(partitionableModel.Key, _floorKey, partitionableModel.LocationHint, false);
                }

                // Activates the building as the layer while selection handling is suspended.
                using (new SuspendAction(SuspendAction.SuspendActionType.Selection))
                    _layerConductor.ActivateItem(building);

                return true;
            }

            public bool Unexecute()
            {
                // The building is looked up before anything moves, but removed only after its
                // contents are back at the root.
                var buildingVm = _venueViewModel.Find(_buildingKey) as IBuildingViewModel;
                foreach (var itemKey in _itemKeys)
                {
                    // Items return to the root at their current location hints.
                    _venueModel.MoveToContainer(itemKey, _nodeAggregator.Root.Key, _venueModel.Find(itemKey).LocationHint, false);
                }

                foreach (var partitionKey in _partitionKeys)
                {
                    // Panel hints are read from the tracked button model, so its presence is
                    // asserted first.
                    TelnetLog.Assert(_partitionButtonTracker.KeysToPartitionButtons.ContainsKey(partitionKey), "Partition button not found in button tracker");
                    _venueModel.MoveToContainer(partitionKey, _nodeAggregator.Root.Key, _partitionButtonTracker.KeysToPartitionButtons[partitionKey].Model.LocationHint, false);
                }

                // After removal, the root is made the active layer again.
                _venueViewModel.Remove(buildingVm, true, true);

                ((IConductor)_layerConductor).ActivateItem(_nodeAggregator.Root);

                return true;
            }
        }
        #endregion
    }
}
