using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Drawing;
using Utilities;

namespace Storage.Explorer
{
    /// <summary>
    /// Base class for an explorer item whose model is a Hi-Q.Net link attached HiQnetObject
    /// </summary>
    public class HiQnetLinkAttachedObjectExplorerItem
        : HiQnetLinkBaseExplorerItem<IHiQnetObject>, 
        IHiQnetLinkAttachedObjectExplorerItem, IDisposable
    {
        /// <summary>
        /// Holds the state machine for the application.
        /// </summary>
        private IStateMachine _stateMachine;

        /// <summary>
        /// Holds the explorer item manager for the application.
        /// </summary>
        private IHiQnetLinkExplorerItemManager _hqLinkExplorerManager;
        #region Construction

        /// <summary>
        /// Constructor that creates a new Hi-Q.Net link explorer object item
        /// </summary>
        /// <param name="model">The model that this view represents</param>
        /// <param name="parent">The parent that this object lives under in venue hierarchy.</param>
        /// <param name="explorerItemKey">The key to use for the explorer item in the venue hierarchy.</param>
        /// <param name="stateMachine">State machine.</param>
        /// <param name="hqLinkExplorerManager">The explorer item manager for the application.</param>
        public HiQnetLinkAttachedObjectExplorerItem(IHiQnetObject model, IVenueExplorerItem parent,
            IVenueElementKey explorerItemKey, IStateMachine stateMachine, IHiQnetLinkExplorerItemManager hqLinkExplorerManager)
            : base(model, parent, explorerItemKey)
        {
            // Both dependencies are used only by CanDelete and Delete.
            _stateMachine = stateMachine;
            _hqLinkExplorerManager = hqLinkExplorerManager;

            // Only Soundweb London objects raise name changes; for others the label updates only
            // through other refreshes.
            var swlModel = this._model as ISoundwebLondonObject;
            if (swlModel != null)
            {
                // Dispose must run to detach this handler, or the model keeps the item alive.
                swlModel.NameChanged += this.ObjectNameChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from the name change notification of the model.
        /// </summary>
        public void Dispose()
        {
            var swlModel = this._model as ISoundwebLondonObject;
            if (swlModel != null)
            {
                swlModel.NameChanged -= this.ObjectNameChanged;
            }
        }
        #endregion

        /// <summary>
        /// Creates the context menu items.
        /// </summary>
        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            var item = new MenuItemViewModel("Delete");

            // The command's CanExecute follows CanDelete, so the entry is disabled while loading.
            item.Command = new RelayCommand(
                o => this.Delete(),
                O => this.CanDelete);

            ContextMenuItems.Add(item);
        }
        #region CanPerform

        /// <summary>
        /// Determines whether this item passes the given filter.
        /// </summary>
        /// <param name="filter">The filter values we're applying.</param>
        /// <returns>True if the item passes the filter.</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Shown only when bit value 2048 is set in the filter; no other flag affects it.
            return ((((int)filter & 2048) != 0));
        }

        /// <summary>
        /// Indicates if the associated object can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                // Deletion is blocked while the main workflow is loading.
                return !_stateMachine.ActiveModes.Contains(MainWorkflow.Loading);
            }
        }

        /// <summary>
        /// Methods needed to delete connections
        /// </summary>
        public void Delete()
        {
            // Deletes every selected explorer item through the manager, not only this one.
            this._hqLinkExplorerManager.PerformDeleteOnSelectedExplorerItems();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is a drag source.
        /// </summary>
        /// <value><c>true</c> if this instance is drag source; otherwise, <c>false</c>.</value>
        public override bool IsDragSource
        {
            get
            {
                // Link attached items can never be dragged.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has context menu.
        /// </summary>
        /// <value><c>true</c> if this instance has context menu; otherwise, <c>false</c>.</value>
        /// <example>Scene explorer items have false for this property</example>
        public override bool HasContextMenu
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Handler for HiQnetObject.NameChanged event.
        /// </summary>
        /// <param name="newName">The new name of the device.</param>
        private void ObjectNameChanged(string newName)
        {
            // The new name is not stored; the label is rebuilt from the model in DisplayName.
            this.NotifyOfPropertyChange(() => DisplayName);
        }
        #endregion
        #region Helper Methods


        /// <summary>
        /// Gets the Gdi image hook.
        /// </summary>
        /// <param name="treeViewImage">
        /// The Gdi image for the explorer item.
        /// </param>
        /// <returns>
        /// A Gdi image that has been adjusted for state.
        /// </returns>
        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Returns an int denoting the relative sort order between this and another instance of the
        /// same class.
        /// </summary>
        /// <param name="obj">The instance of another object.</param>
        /// <returns>-1 if this comes first, 0 if they are equal and 1 if the secondary should come first.</returns>
        public override int CompareTo(object obj)
        {
            var other = obj as HiQnetLinkAttachedObjectExplorerItem;
            if (other == null)
            {
                return base.CompareTo(obj);
            }

            var thisTag = this._model;
            var otherTag = other._model;
            // Either model being null falls back to the base ordering, avoiding a null
            // dereference.
            if (thisTag == null || otherTag == null)
            {
                return base.CompareTo(obj);
            }

            // Link attached objects sort by address.
            return thisTag.Address.CompareTo(otherTag.Address);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Hi-Q.Net link attached objects must compute the label based upon the model's address and the node that
        /// they represent in addition to the icon.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Rebuilt on every read, so it follows the model's name and address directly.
                return HiQnetThingLabelBuilder.GetLabel(_model, true, true);
            }

            set
            {
                // The label cannot be set; any assignment is reported as a failure and ignored.
                TelnetLog.Fail("Cannot set the display name of a link attached object explorer item");
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.DisplayName;
        }
        #endregion
    }
}
