using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using RoomCombineMapping = System.Collections.Generic.Dictionary<Foundation.Interfaces.IVenueElementKey,
    System.Collections.Generic.HashSet<Foundation.Interfaces.IVenueElementKey>>;

namespace Controls.ViewModels
{
    /// <summary>
    /// View model for the room combine navigation bar. Index 0 of the group selection is always
    /// "None", so a selected index N refers to element N-1 of CombinableGroupsWithPOs.
    /// </summary>
    public class RoomCombineNavigationViewModel : ViewAware, IRoomCombineNavigationViewModel, IHandleClickOnBlankArea
    {
        #region Class members and constructor

        private readonly IStateMachine _stateMachine;
        private readonly ICombinableRoomManager _combinableRoomManager;
        private readonly IRoomSelectionAndHighlightingService _roomSelectionAndHighlightingService;
        private readonly ILayerConductor _layerConductor;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IRoomGroupsToPOMappingStore _roomGroupsToPOMappingStore;
        private readonly IRoomConfigManager _roomConfigManager;
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly IHiQnetStateVariableCollectionManager _hqStateVariableManager;
        private readonly IHiQnetObjectCollectionManager        _hqObjectManager;
        private IVenueElementKey _rootKey;
        /// <summary>
        /// Kept in a field because the manager only holds this handler weakly; without this strong
        /// reference the delegate could be collected and group change notifications would stop.
        /// </summary>
        private readonly Action<ICombinableGroupsChangedEventArgs> _combinableGroupChangeHandler;
        private int _selectedGroupIndex;
        private int _selectedActiveIndex;
        private bool _wasPreviouslyVisible;

        public RoomCombineNavigationViewModel(ICombinableRoomManager combinableRoomManager, IStateMachine stateMachine,
                                                IRoomSelectionAndHighlightingService roomSelectionAndHighlightingService,
                                                INodeAggregator nodeAggregator,
                                                ILayerConductor layerConductor,
                                                IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore,
                                                IRoomConfigManager roomConfigManager,
                                                IActiveDocumentTracker activeDocumentTracker,
                                                IHiQnetStateVariableCollectionManager hqStateVariableManager,
                                                IHiQnetObjectCollectionManager hqObjectManager)
        {
            _stateMachine = stateMachine;
            _layerConductor = layerConductor;
            _roomSelectionAndHighlightingService = roomSelectionAndHighlightingService;
            _nodeAggregator = nodeAggregator;
            _roomGroupsToPOMappingStore = roomGroupsToPOMappingStore;
            _roomConfigManager = roomConfigManager;
            // The root key is captured once here, so later changes to the aggregator's root are
            // not reflected.
            _rootKey = nodeAggregator.Root.Key;
            _activeDocumentTracker = activeDocumentTracker;
            _hqStateVariableManager = hqStateVariableManager;
            _hqObjectManager = hqObjectManager;

            _combinableRoomManager = combinableRoomManager;
            _combinableRoomManager.SubscribeForNameChangeNotification(HandleCombinableGroupNameChanged);
            _roomConfigManager.ActiveGroupsChanged += HandleActiveGroupChanged;

            _combinableGroupChangeHandler = HandleCombinableGroupAddedOrRemoved;
            _combinableRoomManager.WeakSubscribeForNotificationWhenGroupsChange(_combinableGroupChangeHandler);

            _roomGroupsToPOMappingStore.MappingChangedEvent += HandlePOMappingChange;
        }

        private void HandleCombinableGroupNameChanged()
        {
            NotifyOfChangeToCombinableGroupNames();
        }

        /// <summary>
        /// Raising the change for CombinableGroupNames makes the bound combo box rebuild its items
        /// and can reset its selection, so the index is saved first and written back afterwards.
        /// </summary>
        private void NotifyOfChangeToCombinableGroupNames()
        {
            var index = _selectedGroupIndex;
            this.NotifyOfPropertyChange(() => CombinableGroupNames);
            // Going through the setter clamps the index to the new group count, resets the active
            // index and redoes highlighting; for example index 3 with only 2 groups left becomes
            // 2.
            SelectedGroupIndex = index;
        }

        /// <summary>
        /// A group added or removed only changes the name list; a group changed internally can
        /// change the number of active group choices.
        /// </summary>
        private void HandleCombinableGroupAddedOrRemoved(ICombinableGroupsChangedEventArgs args)
        {
            if ((args.GroupsAdded != null && args.GroupsAdded.Count > 0) ||
                (args.GroupsRemoved != null && args.GroupsRemoved.Count > 0))
            {
                NotifyOfChangeToCombinableGroupNames();
            }

            if (args.GroupThatHasChangedInternally != null)
            {
                this.NotifyOfPropertyChange(() => ActiveGroups);
                // After the active group list is rebuilt the combo box can lose its selection
                // (-1), so it is put back on "None".
                if (SelectedActiveIndex == -1)
                {
                    SelectedActiveIndex = 0;
                }
            }
        }

        /// <summary>
        /// When mappings change notify the view that combinable room groups may have been added or removed
        /// Note: Only notify of a change in the names that go to the combine navigation view drop down
        /// Any changes to the mappings would result in a name change
        /// </summary>
        // ReSharper disable once UnusedParameter.Local - e is required for event handler
        private void HandlePOMappingChange(object sender, MappingChangedEventArgs e)
        {
            NotifyOfChangeToCombinableGroupNames();
        }

        #endregion
        #region Implementation of IHandleClickOnBlankArea

        /// <summary>
        /// If this action results in the combined room separating then set handled to true so that Run Venue does not
        /// process the click on empty area.
        /// </summary>
        /// <returns>True if combined room separates otherwise false.</returns>
        public bool HandleClickOnEmptyArea(MouseButtonEventArgs e)
        {
            // Returns true only when a group other than "None" was selected, so the caller knows
            // the click separated the rooms.
            var isHandled = false;
            if (CanShowRoomCombineInNavigationBar && SelectedGroupIndex != 0)
            {
                SelectedGroupIndex = 0;
                isHandled = true;   // If this action will separate the combined rooms we should not process as click on blank area
            }

            return isHandled;
        }
        #endregion

        /// <summary>
        /// When a room combine instance attached to a combinable group, with changes to the active
        /// group, this logic updates the UI correctly whether that is notified through the code 
        /// that is setting the active group value or a device the is attached to that room combine 
        /// instance.
        /// </summary>
        private void HandleActiveGroupChanged(IVenueElementKey combinableGroupKey, int activeGroupIndex)
        {
            // Ignores changes while every event is suspended, so bulk updates do not drive the UI
            // or write back to devices.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.AllEvents))
            {
                return;
            }

            // If no combinable group is selected then no need to change UI.
            if (SelectedGroupIndex > 0)
            {
                var curCombinableGroupId = SelectedCombinableGroupKey;

                // If we are dealing with the selected combinable group it is all good so update index 
                if (curCombinableGroupId != null && curCombinableGroupId.Equals(combinableGroupKey))
                {
                    // A negative index from the sender keeps the current selection, but the UI is
                    // still refreshed below.
                    var newActiveIndex = activeGroupIndex >= 0 ? activeGroupIndex : SelectedActiveIndex;
                    // Regardless of if the value is going to change we should notify the UI in case the colors for the combinable group changed.
                    this.NotifyOfPropertyChange(() => ActiveGroups);  // Ensure that changes in color are reflected
                    // Setting this also writes the value back to the room combine objects through
                    // SetRoomCombinePOActiveGroup.
                    SelectedActiveIndex = newActiveIndex;
                }

                // Always notify that visibility of the drop down list could have changed due
                // to a change in the mapping.
                this.NotifyOfPropertyChange(() => CanShowActiveGroupSelection);
            }
        }

        /// <summary>
        /// The names of the combinable groups that should be shown in the combine navigation
        /// view drop down list
        /// </summary>
        public BindableCollection<string> CombinableGroupNames => new BindableCollection<string>(CombinableGroupsWithPOs.Select(group => group.Name));

        /// <summary>
        /// Is the client currently in room combine mode.
        /// </summary>
        public bool InRoomCombineMode => _stateMachine.IsInMode(RunVenueModes.RunVenue);

        /// <summary>
        /// Determines whether the combine mode button should be shown
        /// </summary>
        public bool CanShowRoomCombineModeButton
        {
            // True only when online, the auxiliary display is off, at least one group is mapped to
            // a PO, and the view shows a designable room or the root of a venue with no building.
            get
            {
                var room = _layerConductor.ActiveItem as IRoomModel;
                var isCurrentViewARoom = (room != null && room.RoomContainerType == RoomContainerType.DesignableRoom) ||
                                          (_layerConductor.ActiveItem == _nodeAggregator.Root && !_nodeAggregator.DoesAnyVenueBuildingExist);
                return _stateMachine.IsInMode(Online.Online) &&
                       isCurrentViewARoom &&
                       _stateMachine.IsInMode(AuxiliaryDisplay.Off) &&
                       _roomGroupsToPOMappingStore.GroupsToPOs.Any();        // If no POs return false
            }
        }

        /// <summary>
        /// Determines if the combine rooms button and drop down should be shown in the navigation bar
        /// </summary>
        public bool CanShowRoomCombineInNavigationBar
        {
            // This getter has a side effect: each read updates room highlighting, so bindings that
            // read it also switch highlighting on or off.
            get
            {
                var canShowInNavigationBar = CanShowRoomCombineModeButton && InRoomCombineMode;
                UpdateHighlighting(canShowInNavigationBar);
                return canShowInNavigationBar;
            }
        }

        /// <summary>
        /// Should the buttons to enter/exit room combine mode and power off button should be shown or not.
        /// </summary>
        public bool CanShowRunVenueModeButtons => CanShowRoomCombineModeButton;

        /// <summary>
        /// Determines if the drop down combo box for active group should be shown. Active groups
        /// can only be changed on combine POs that are not configured as priority partition.
        /// </summary>
        public bool CanShowActiveGroupSelection
        {
            get
            {
                if (SelectedGroupIndex > 0)
                {
                    // The selected group index is always one ahead of the list position because of
                    // the "None" entry.
                    var selectedPo = CombinableGroupsWithPOs.ElementAt(SelectedGroupIndex - 1);
                    var combine = _roomGroupsToPOMappingStore.GetRoomCombinePOsForGroup(selectedPo.ID).FirstOrDefault();
                    // Only the first room combine PO of the group decides; with no PO the
                    // selection stays hidden.
                    return combine != null && !combine.PriorityPartitionMode;
                }

                return false;
            }
        }

        /// <summary>
        /// Update highlighting is responsible to manage whether highlighting of rooms is on or off.
        ///
        /// There are two special cases that we need to cover when the highlighting shouldn't be changed.
        /// 1. If we are in build resource that only one client should do the highlighting.
        /// 2. If the user had previously toggled the room highlighting to be off then 
        ///    pick the combinable group from the combobox then the highlighting should not 
        ///    magically come on. 
        /// 
        /// Note: Ultimately this should be done through the GenericEventRouter but since the
        /// design did not call for it and it would have been more work we are forcing the 
        /// combinable room editor view model to gain a dependency on the room highlight
        /// manager.
        /// </summary>
        /// 
        /// <param name="isVisible">
        /// isVisible indicates whether the combinable room editor is visible
        /// since the initial value of wasPreviouslyVisible is false this
        /// must be used to know when the combinable room low profile button
        /// is turned on initially.
        /// </param>
        /// 
        private void UpdateHighlighting(bool isVisible)
        {
            // Acts only on a change of visibility: going from visible to hidden removes
            // highlighting, going from hidden to visible starts it, and repeated reads with the
            // same value do nothing.
            if (_wasPreviouslyVisible && (!isVisible))
            {
                _roomSelectionAndHighlightingService.RemoveHighlighting();
            }
            else if (!_wasPreviouslyVisible)
            {
                if (isVisible)
                {
                    DoRoomHighlighting();
                }
            }

            _wasPreviouslyVisible = isVisible;
        }

        /// <summary>
        /// Gets or sets the selected group index.
        /// </summary>
        public int SelectedGroupIndex
        {
            get => _selectedGroupIndex;
            set
            {
                // Ensure that we do not select index larger than the number of groups available (0 = None)
                _selectedGroupIndex = System.Math.Min(CombinableGroupsWithPOs.Count, value);
                // A new group always starts with no active rooms, and this assignment also writes
                // 0 to the group's POs.
                SelectedActiveIndex = 0;    // Reset active index to None
                this.NotifyOfPropertyChange(() => SelectedGroupIndex);
                this.NotifyOfPropertyChange(() => ActiveGroups);  // CanShowActiveGroupSelection is false if SelectedGroupIndex == 0
                this.NotifyOfPropertyChange(() => CanShowActiveGroupSelection);

                if (CanShowRoomCombineInNavigationBar)
                {
                    DoRoomHighlighting();
                }
            }
        }

        /// <summary>
        /// The combinable group key for the selected combinable group.
        /// </summary>
        public IVenueElementKey SelectedCombinableGroupKey
        {
            get
            {
                if (SelectedGroupIndex > 0 && SelectedGroupIndex <= CombinableGroupsWithPOs.Count)
                {
                    return CombinableGroupsWithPOs.ElementAt(SelectedGroupIndex - 1).ID;
                }

                // Only reached when the index is out of range; callers must handle the null
                // result.
                TelnetLog.Fail("Tried to get the combinable group key when no combinable group is selected!");
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the selected active group index.
        /// </summary>
        public int SelectedActiveIndex
        {
            get => _selectedActiveIndex;
            set
            {
                _selectedActiveIndex = value;
                // The value is written to the device before the UI is notified, so the device and
                // the view stay in step.
                SetRoomCombinePOActiveGroup();
                this.NotifyOfPropertyChange(() => SelectedActiveIndex);
            }
        } // int SelectedActiveIndex

        private void SetRoomCombinePOActiveGroup()
        {
            // If a valid combinable group is selected set PO
            if (SelectedGroupIndex > 0 && _roomGroupsToPOMappingStore.GroupsToPOs.ContainsKey(SelectedCombinableGroupKey))
            {
                foreach (var po in _roomGroupsToPOMappingStore.GroupsToPOs[SelectedCombinableGroupKey])
                {
                    // If no object found we return true
                    var roomCombine = _hqObjectManager.FindObjectByKey(po) as IRoomCombine;
                    // With the null-coalescing operator a PO with no matching room combine object
                    // is still written to.
                    if (roomCombine?.AttachedToVenueControls ?? true) // Only write the active group when no room combine instance is found or it is attached to venue controls
                    {
                        // Update number of active rooms, 0 = none!
                        var stateVariable = _hqStateVariableManager.FindStateVariableByAddress(po, 249);
                        if (stateVariable != null)
                        {
                            // The active index is sent as is; the "None" entry at 0 lines up with
                            // the device value 0.
                            stateVariable.SetValue(this, SelectedActiveIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get combinable groups that have associated POs
        /// </summary>
        public List<ICombinableGroup> CombinableGroupsWithPOs => _combinableRoomManager.CombinableGroups
                                                                        .Where(group => _roomGroupsToPOMappingStore.GroupsToPOs.ContainsKey(group.ID))
                                                                        .ToList();

        /// <summary>
        /// A list of group room lists that contain the lookup colors for each group. First element is always
        /// "None".
        /// </summary>
        public BindableCollection<Tuple<string, Color>> ActiveGroups
        {
            get 
            {
                var groups = new BindableCollection<Tuple<string, Color>>();
                groups.Add(new Tuple<string, Color>(" None ", Color.FromRgb(0x53, 0x53, 0x53)));   // No active group #535353 

                if (SelectedGroupIndex > 0)
                {
                    // The selected group has 1 less element than the index shown in the UI (0 = None)
                    var selectedGroup = CombinableGroupsWithPOs.ElementAt(SelectedGroupIndex - 1);

                    // The number of rooms within a group equals twice the number of possible active group choices,
                    // where active group choice "None" = 0, choice 1 = (rooms[0],rooms[1]), 2 = (rooms[2], rooms[3]) etc.
                    for (var i = 1; i <= selectedGroup.RoomsInGroup.Count / 2; ++i)
                    {
                        // SelectedActiveIndex (selected in the UI drop down) is the same as actual activeGroup value on the
                        // target so must take -1 index for correct get the right colour to show.
                        groups.Add(new Tuple<string, Color>(i.ToString(CultureInfo.CurrentCulture),
                            _roomConfigManager.GetActiveGroupColorsForConfig(selectedGroup.ID)[i-1].ToMediaColor()));
                    } // for i
                } // if SelectedGroupIndex > 0

                return groups;
            }
        } // ActiveGroups()


        #region Help functions

        private void DoRoomHighlighting()
        {
            // Handle no group selected
            if (SelectedGroupIndex <= 0)
            {
                if (SelectedGroupIndex < 0)  
                    TelnetLog.Fail(
                        "There is always a \"None\" item in the combo box at index 0 so we shouldn't have a negative index.");
                _roomSelectionAndHighlightingService.RemoveHighlighting();
            }
            // Handle highlighting the rooms in the group
            else if (SelectedGroupIndex > 0)
            {
                // The selected group index is one behind
                _roomSelectionAndHighlightingService.HighlightTheseRooms(CombinableGroupsWithPOs.ElementAt(_selectedGroupIndex - 1).RoomsInGroup);

                // Make the whole canvas fit in view instead of jumping from room to room
                var activeCanvas = _activeDocumentTracker.ActiveDocument as IZoomSupport;
                // The document may not support zooming; then only the highlighting is changed.
                activeCanvas?.MinimalZoomOutToFit();
            }
        }

        /// <summary>
        /// Given a room key, determine if the room is in the selected combinable group. No point in doing the work of highlighting a bunch of rooms
        /// if they are going to be junked by the editor.
        /// </summary>
        /// <param name="roomKey">Key of the room to check.</param>
        /// <returns>True if the room is in the selected combinable group otherwise false.</returns>
        public bool IsRoomInSelectedCombinableGroup(IVenueElementKey roomKey)
        {
            // Depends on CanShowActiveGroupSelection being false whenever the index is 0, which
            // keeps the index -1 lookup from running; rooms of priority partition groups therefore
            // return false.
            return CanShowActiveGroupSelection && CombinableGroupsWithPOs.ElementAt(SelectedGroupIndex - 1).RoomsInGroup.Contains(roomKey);
        }

        #endregion
    } // RoomCombineNavigationViewModel
} // Namespace
