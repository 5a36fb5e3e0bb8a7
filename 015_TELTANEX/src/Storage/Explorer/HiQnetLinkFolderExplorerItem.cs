/*
 * Shows one link folder in the explorer tree and keeps its name in step with the model. The
 * constructor subscribes, by the folder's key, to name-change messages, and Dispose unsubscribes.
 * Renaming, dragging and the Delete, Create Group and Move to Group commands are all switched off
 * while Online is among the state machine's active modes, checked afresh each time. Sorting puts
 * folders ahead of links.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Storage.Explorer
{
    /// <summary>
    /// Explorer entry for one link group (folder) of the link folder tree, found by the folder's
    /// key; like the links in it, it cannot be renamed, deleted or moved while the Online mode is
    /// active.
    /// </summary>
    public class HiQnetLinkFolderExplorerItem
        : VenueExplorerItem<IHiQnetLinkFolderModel, System.Drawing.Image>,
          IHiQnetLinkFolderExplorerItem
    {
        private readonly IHiQnetLinkExplorerItemManager _hqLinkExplorerManager;
        private readonly IHiQnetLinkServicePackage _hqLinkServicePackage;
        private readonly IStateMachine _stateMachine;

        public HiQnetLinkFolderExplorerItem(IHiQnetLinkFolderModel model,
                                            ILinkContainerExplorerItem parent,
                                            IHiQnetLinkExplorerItemManager hqLinkExplorerManager,
                                            IHiQnetLinkServicePackage hqLinkServicePackage,
                                            IStateMachine stateMachine)
            : base(model, parent)
        {
            _hqLinkExplorerManager = hqLinkExplorerManager;
            _hqLinkServicePackage = hqLinkServicePackage;
            _stateMachine = stateMachine;

            // Paired with the unsubscribe in Dispose, which must pass the same key and handler.
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkFolderNameChanged(_model.Key, OnFolderNameChanged);
        }

        public void Dispose()
        {
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkFolderNameChanged(_model.Key, OnFolderNameChanged);
        }

        private void OnFolderNameChanged(HiQnetLinkFolderChangedMessage message)
        {
            // The message's content is not used: the view is just told to read DisplayName again.
            NotifyOfPropertyChange(() => DisplayName);
        }

        private bool IsOnlineModeActive
        {
            // Read on every call, so drag, rename and the menu commands follow mode changes
            // without being rebuilt.
            get { return _stateMachine.ActiveModes.Contains(MainWorkflow.Online); }
        }

        protected override System.Drawing.Image GDIImageHook(System.Drawing.Image treeViewImage) => treeViewImage;

        /// <summary>
        /// Hidden with the links it holds.
        /// </summary>
        public override bool IsFiltered(ExplorerFilter filter) => (filter & ExplorerFilter.DeviceLink) != 0;

        public override bool IsDragSource => !IsOnlineModeActive;

        public override bool HasContextMenu => true;

        public override bool CanEditName => !IsOnlineModeActive;

        /// <summary>
        /// A rename goes through the folder's undo store; blank names and unchanged ones are
        /// ignored.
        /// </summary>
        public override string DisplayName
        {
            get { return base.DisplayName; }
            set
            {
                // A null or blank name, or any rename while Online, is dropped silently.
                if (String.IsNullOrWhiteSpace(value) || !CanEditName) return;
                // Compared after trimming, so " Group 1 " over "Group 1" does nothing. Otherwise
                // the value as typed goes to the model as an undoable rename.
                if (base.DisplayName.Equals(value.Trim())) return;

                _model.UndoableRenameLinkFolder(value);
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            // Each command acts on the explorer's selected items through the manager, not only on
            // this folder. Its can-execute test rereads the Online mode.
            ContextMenuItems.Add(new MenuItemViewModel("Delete")
            {
                Command = new RelayCommand(o => _hqLinkExplorerManager.PerformDeleteOnSelectedExplorerItems(), o => !IsOnlineModeActive)
            });
            ContextMenuItems.Add(new SeparatorViewModel());
            ContextMenuItems.Add(new MenuItemViewModel("Create Group")
            {
                Command = new RelayCommand(o => _hqLinkExplorerManager.PerformCreateFolderAndMoveOnSelectedExplorerItems(), o => !IsOnlineModeActive)
            });
            ContextMenuItems.Add(new MenuItemViewModel("Move to Group")
            {
                Command = new RelayCommand(o => _hqLinkExplorerManager.PerformMoveOnSelectedLinkExplorerItemsToFolder(), o => !IsOnlineModeActive)
            });
        }

        /// <summary>
        /// Groups sort before links and among themselves by name.
        /// </summary>
        public override int CompareTo(object obj)
        {
            // Two folders compare by display name under the current culture. Against a link, this
            // folder returns -1 and so comes first. Anything else falls to the base comparison.
            var folder = obj as HiQnetLinkFolderExplorerItem;
            if (folder != null)
                return String.Compare(DisplayName, folder.DisplayName, StringComparison.CurrentCulture);

            if (obj is HiQnetLinkObjectExplorerItem)
                return -1;

            return base.CompareTo(obj);
        }
    }
}
