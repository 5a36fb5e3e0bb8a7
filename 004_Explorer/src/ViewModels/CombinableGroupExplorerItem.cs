/*
 * Explorer tree item for one combinable room group. Its name comes from the emblem display-name
 * behavior and its key from the group model. Selection changes while in both the offline and
 * auxiliary-display modes select and highlight the group's rooms on the surface and recompute the
 * edit button's visibility. Mode and workspace messages from the event aggregator keep CanEditName
 * and that button current. Dragging supplies a data object with the room-combine processing object
 * type and a callback that maps the group to the dropped object. Dispose unsubscribes from the
 * aggregator and disposes the edit button view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Explorer.Models;
using Foundation;
using System.Windows.Input;
using Utilities;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class CombinableGroupExplorerItem : GenericExplorerItem<IVenueElementKey, ICombinableGroup>, ICombinableGroupExplorerItem,
        IHandle<IModeLeavingMessage>,
        IHandle<IModeEnteringMessage>,
        IHandle<WorkspaceChangedMessage>
    {
        private readonly IRoomSelectionAndHighlightingService _roomSelectionService;
        private readonly ICombinableRoomManager _combinableRoomManager;
        private readonly ICombinableGroupEditButtonViewModel _editButtonViewModel;
        private readonly IStateMachine _stateMachine;
        private readonly IRoomGroupsToPOMappingStore _roomGroupsToPOMappingStore;
        private readonly IRoomConfigManager _roomConfigManager;
        private readonly IWindowGovernor _windowGovernor;
        private readonly ILayerConductor _layerConductor;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IVenueModel _venueModel;
        private readonly IVenueViewModel _venueViewModel; 
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly AlphaNumericStringComparer _stringComparer;
        private IProcessingObjectType _roomCombinePoType;
        /// <summary>
        /// Starts true when the model's name has not been decided, so a newly made group opens
        /// ready for naming.
        /// </summary>
        private bool _isNameGettingEdited;
        
        /// <summary>
        /// Null is passed as the ID behavior, so the base sets a default key and the body then
        /// replaces it with the model's ID.
        /// </summary>
        public CombinableGroupExplorerItem(IBehaviorStore behaviors, ICombinableGroup model, ITreeViewItem parent, IRoomSelectionAndHighlightingService roomSelectionService, ICombinableRoomManager combinableGroupManager, ICombinableGroupEditButtonViewModel editButtonViewModel, IProcessingObjectFactory poFactory, IStateMachine stateMachine, IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore, IRoomConfigManager roomConfigManager, IEventAggregator eventAggregator, IWindowGovernor windowGovernor, ILayerConductor layerConductor, INodeAggregator nodeAggregator, IVenueModel venueModel, IVenueViewModel venueViewModel, IActiveDocumentTracker activeDocumentTracker)
            : base(model, parent, ExplorerFilter.CombinableRooms, 
                                  behaviors.GetBehaviorFromStore(FilterBehaviorType.Combinable),
                                  null,
                                  behaviors.GetBehaviorFromStore(ExplorerDisplayNameBehaviorType.Emblem),
                                  eventAggregator)
        {
            _roomSelectionService = roomSelectionService;
            _combinableRoomManager = combinableGroupManager;
            _id = model.ID;
            _isNameGettingEdited = !_model.NameHasBeenDecided;
            _editButtonViewModel = editButtonViewModel;
            _stateMachine = stateMachine;
            _roomGroupsToPOMappingStore = roomGroupsToPOMappingStore;
            _roomConfigManager = roomConfigManager;
            _windowGovernor = windowGovernor;
            _layerConductor = layerConductor;
            _nodeAggregator = nodeAggregator;
            _venueModel = venueModel;
            _venueViewModel = venueViewModel;
            _activeDocumentTracker = activeDocumentTracker;
            _stringComparer = new AlphaNumericStringComparer();

            // Registers the three IHandle implementations below; Dispose is the matching
            // unsubscribe.
            _eventAggregator.Subscribe(this);
            // Single throws if no type, or more than one, has this ID, so construction fails
            // instead of holding a null type.
            _roomCombinePoType = poFactory.AllDefinedProcessingObjectTypes.Single(type => type.ID == 327u);
        }

        public override object WidgetExtensionViewModel { get { return _editButtonViewModel; } }

        public override bool HasContextMenu
        {
            get { return true; }
        }

        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            // Rename runs EditName; its CanExecute follows CanEditName, which is true only in
            // offline mode.
            ContextMenuItems.Add(new MenuItemViewModel("Rename")
            {
                Command = new RelayCommand(o =>
                {
                    this.EditName();
                },
                            O => this.CanEditName)
            });
        }

        private void EditName()
        {
            this.IsNameGettingEdited = true;
            // The property setter raises no notification itself, so the view is told here that
            // editing has started.
            NotifyOfPropertyChange(() => this.IsNameGettingEdited);
        }

        public override bool IsNameGettingEdited
        {
            get { return _isNameGettingEdited; }
            set { _isNameGettingEdited = value; }
        }

        public override int CompareTo(object obj)
        {
            var other = obj as CombinableGroupExplorerItem;
            if (other == null)
                return base.CompareTo(obj);

            // Two group items order by display name with the alphanumeric comparer; anything else
            // falls back to the base comparison.
            return _stringComparer.Compare(DisplayName, other.DisplayName);
        }

        public override bool CanEditName { get { return _stateMachine.IsInMode(RunMode.Offline); } }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Read before the base setter so only an actual change triggers surface work;
                // setting true twice acts once.
                bool priorSelectionState = IsSelected;

                base.IsSelected = value;
                // Surface updates also need both offline and auxiliary-display modes; in other
                // modes only the base selection state changes.
                if (IsSelected != priorSelectionState 
                    && _stateMachine.IsInMode(RunMode.Offline)
                    && _stateMachine.IsInMode(RunMode.AuxiliaryDisplay))
                {
                    if (IsSelected)
                        OnSelected();
                    else
                        OnDeselected();
                }
            }
        }

        private void OnDeselected()
        {
            // Clears the surface selection and goes back to highlighting ungrouped rooms only,
            // then re-evaluates the edit button, which is hidden once deselected.
            _roomSelectionService.DeselectEverythingOnSurface();
            _roomSelectionService.HighlightOnlyUngroupedRooms();

            SetEditButtonVisibility();
        }

        private void OnSelected()
        {
            // Highlights the group's rooms alongside the ungrouped ones, then selects the group's
            // rooms.
            _roomSelectionService.HighlightUngroupedRoomsAndThese(_model.RoomsInGroup);
            _roomSelectionService.SelectTheseRoomsOnSurface(_model.RoomsInGroup);

            SetEditButtonVisibility();
        }

        private void SetEditButtonVisibility()
        {
            if (ShouldEditButtonBeVisible())
                _editButtonViewModel.Visibility = Visibility.Visible;
            else
                _editButtonViewModel.Visibility = Visibility.Collapsed;
        }

        private bool ShouldEditButtonBeVisible()
        {
            // Not selected or not offline means hidden, whatever layer is active.
            if (!IsSelected || !_stateMachine.IsInMode(RunMode.Offline))
                return false;

            var activeRoomInfo = _layerConductor.ActiveItem as IRoomModel;
            // True when the active layer is the node aggregator's root and no venue building
            // exists.
            var allBuildingsOnActiveLayer = _layerConductor.ActiveItem == _nodeAggregator.Root && !_nodeAggregator.DoesAnyVenueBuildingExist;
            // && binds tighter than ||, so this reads: the active item is a building-type room, or
            // the root case above holds.
            if (activeRoomInfo != null && activeRoomInfo.RoomContainerType == RoomContainerType.Building || allBuildingsOnActiveLayer)
            {
                // Only the group's first room decides; an empty group or a room the venue model
                // cannot find hides the button.
                IVenueElementKey movedToRoomId = _model.RoomsInGroup.FirstOrDefault();
                if (movedToRoomId == null)
                    return false;

                IVenueItem movedToRoomInfo = _venueModel.Find(movedToRoomId);
                if (movedToRoomInfo == null)
                    return false;

                // Showing the visibility only if 1st room of group belongs to current spaces(floor layer / building layer)
                if (_layerConductor.ActiveItem == movedToRoomInfo.Parent)
                    return true;
            }
            
            return false;
        }

        public ICombinableGroup SpecificModel
        {
            get { return _model; }
        }

        public void Delete()
        {
            // Removal runs inside a using block with these suspend kinds, so the action is
            // disposed right after removal, even if removal throws.
            using (new GenericFinalRefreshSuspendAction(SuspendAction.SuspendActionType.SelectionSynchronizationAndChangeIndication | SuspendAction.SuspendActionType.SelectionEvents | SuspendAction.SuspendActionType.ChangingWorkspaceEvents | SuspendAction.SuspendActionType.SurfaceConfigurationWriteToFileExplorerBroadcast))
            {
                _combinableRoomManager.RemoveCombinableGroup(_model);
            }
        }

        public bool CanDelete
        {
            get { return _stateMachine.IsInMode(RunMode.Offline); }
        }

        public void RefreshViewBasedOnSelection()
        {
            // The same calls as OnSelected, but selection comes before highlighting here.
            _roomSelectionService.SelectTheseRoomsOnSurface(_model.RoomsInGroup);
            _roomSelectionService.HighlightUngroupedRoomsAndThese(_model.RoomsInGroup);
        }

        public void Dispose()
        {
            _editButtonViewModel.Dispose();
            _eventAggregator.Unsubscribe(this);
        }

        public override bool IsDragSource
        {
            // Dragging is allowed only while the state machine reports RunMode.SoundwebLondon.
            get { return _stateMachine.IsInMode(RunMode.SoundwebLondon); }
        }

        public override object ProvideDataObject()
        {
            // The data is keyed by type; a drop target reads the processing object type and the
            // IDragDropCallback from it.
            DataObject dataObject = new DataObject();
            dataObject.SetData(typeof(ProcessingObjectType), _roomCombinePoType);
            dataObject.SetData(typeof(IDragDropCallback), new DragDropCallback(_roomGroupsToPOMappingStore, _roomConfigManager, _model.ID, _windowGovernor, _combinableRoomManager));
            return dataObject;
        }

        /// <summary>
        /// Created per drag; PreExecute may prompt for room priority, and PostExecute records the
        /// mapping and room config once the drop lands.
        /// </summary>
        private class DragDropCallback : IDragDropCallback
        {
            private IRoomGroupsToPOMappingStore _roomGroupsToPOMappingStore;
            private IRoomConfigManager _roomConfigManager;
            private IVenueElementKey _groupKey;
            private IWindowGovernor _windowGovernor;
            private ICombinableRoomManager _roomManager;
            List<IVenueElementKey> _prioritySortedRoomKeys;

            public DragDropCallback(IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore, IRoomConfigManager roomConfigManager, IVenueElementKey groupKey, IWindowGovernor windowGovernor, ICombinableRoomManager roomManager)
            {
                _roomGroupsToPOMappingStore = roomGroupsToPOMappingStore;
                _roomConfigManager = roomConfigManager;
                _groupKey = groupKey;
                _windowGovernor = windowGovernor;
                _roomManager = roomManager;
            }

            public void PreExecute(DragEventArgs e)
            {
                // The priority dialog is shown only when the group has no processing object mapped
                // yet; otherwise the sorted list stays null.
                if (!_roomGroupsToPOMappingStore.GroupsToPOs.ContainsKey(_groupKey))
                    _prioritySortedRoomKeys = IoC.Get<ICombinableRoomManager>().ShowRoomPriorityDialog(_groupKey);
            }

            public void PostExecute(DragEventArgs e)
            {
                // Either the group was already mapped, or PreExecute has produced the
                // priority-sorted room keys.
                TelnetLog.Assert(_roomGroupsToPOMappingStore.GroupsToPOs.ContainsKey(_groupKey) || _prioritySortedRoomKeys != null, "Either PreExecute wasn't called or the functions it called failed.");

                IRoomCombine roomCombine = e.Data.GetData(typeof(ISoundwebLondonObject)) as IRoomCombine;
                // The group-to-object mapping is added first, then the object's room config is set
                // for the group with the priority list, which is null for an already-mapped group.
                _roomGroupsToPOMappingStore.UndoableAddMapping(_groupKey, roomCombine.Key);
                _roomConfigManager.RedoableSetRoomConfigOfPOToRoomGroup(roomCombine.Key, _groupKey, null, _prioritySortedRoomKeys);
            }
        }

        public void Handle(IModeLeavingMessage message)
        {
            // Leaving or entering offline mode changes CanEditName, so bindings and the Rename
            // command re-query it.
            if(message.CallingMode.Equals(RunMode.Offline))
                NotifyOfPropertyChange(() => CanEditName);
        }

        public void Handle(IModeEnteringMessage message)
        {
            if(message.CallingMode.Equals(RunMode.Offline))
                NotifyOfPropertyChange(() => CanEditName);
        }

        public void HandleDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The first room in the group determines which layer to travel to; an empty group or
            // an unknown room does nothing.
            var id = _model.RoomsInGroup.FirstOrDefault();
            if (id == null)
                return;

            var roomInfo = _venueModel.Find(id);

            if (roomInfo == null)
                return;

            // we want to travel in the venue explorer.
            ISurface currentlyActiveSurface = _activeDocumentTracker.ActiveDocument as ISurface;
            // Activates the room's parent layer if it is not active already, or if the active
            // document is not the venue view.
            if (_layerConductor.ActiveItem != roomInfo.Parent || currentlyActiveSurface != _venueViewModel)
            {
                _layerConductor.ActivateItem(roomInfo.Parent);
                SetEditButtonVisibility();
            }

            if (_layerConductor.ActiveItem == roomInfo.Parent) // might be the case that we're entering a building and the building tab wasn't open, meaning it needed to open (and that might take a minute, eh?
            {
                // Queued for idle time so selecting and zooming happen after the layer activation
                // has had a chance to take effect.
                IdleMethodManager.Queue(SelectGroupRoomsAndBringToView);
            }
        }

        private void SelectGroupRoomsAndBringToView()
        {
            // Checked again when the idle call runs, since the active document may have changed by
            // then.
            if (_activeDocumentTracker.ActiveDocument is ISurface)
            {
                this.RefreshViewBasedOnSelection();
                (_activeDocumentTracker.ActiveDocument as ISurface).ZoomToFit();
            }
        }

        public bool CanDoubleClickNonSelectable { get { return false; } }

        /// <summary>
        /// A workspace change can change the active layer, so the edit button is re-evaluated.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            SetEditButtonVisibility();
        }
    }
}
