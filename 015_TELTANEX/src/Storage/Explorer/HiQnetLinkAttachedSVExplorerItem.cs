using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Drawing;
using Utilities;

namespace Storage.Explorer
{
    /// <summary>
    /// Base class for an explorer item whose model is a Hi-Q.Net link attached state variable
    /// </summary>
    public class HiQnetLinkAttachedSVExplorerItem
        : HiQnetLinkBaseExplorerItem<IDeviceStateVariable>,
        IHiQnetLinkAttachedSVExplorerItem, IDisposable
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
        /// Constructor that creates a new Hi-Q.Net link explorer state variable item
        /// </summary>
        /// <param name="model">The model that this view represents</param>
        /// <param name="parent">The parent that this object lives under in venue hierarchy.</param>
        /// <param name="explorerItemKey">The key to use for the explorer item in the venue hierarchy.</param>
        /// <param name="stateMachine">State machine.</param>
        /// <param name="hqLinkExplorerManager">The explorer item manager for the application.</param>
        public HiQnetLinkAttachedSVExplorerItem(IDeviceStateVariable model, IVenueExplorerItem parent,
            IVenueElementKey explorerItemKey, IStateMachine stateMachine, IHiQnetLinkExplorerItemManager hqLinkExplorerManager)
            : base(model, parent, explorerItemKey)
        {
            _stateMachine = stateMachine;
            // Both are used only by CanDelete and Delete.
            _hqLinkExplorerManager = hqLinkExplorerManager;

            // A null model skips the subscription, and Dispose applies the same check.
            if (this._model != null)
            {
                // The label depends on the parent object's name, so its name changes are followed
                // rather than the variable's.
                var swlModel = this._model.Parent as ISoundwebLondonObject;
                if (swlModel != null)
                {
                    swlModel.NameChanged += this.ObjectNameChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the name change notification of the model's parent.
        /// </summary>
        public void Dispose()
        {
            // Must reach the same parent as the constructor or the handler stays attached; a
            // changed Parent breaks this.
            if (this._model != null)
            {
                var swlModel = this._model.Parent as ISoundwebLondonObject;
                if (swlModel != null)
                {
                    swlModel.NameChanged -= this.ObjectNameChanged;
                }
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
            // Shown only when bit value 2048 is set, the same rule as the attached object item.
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
            // Deletes all selected explorer items through the manager, not only this one.
            this._hqLinkExplorerManager.PerformDeleteOnSelectedExplorerItems();
        }

        #endregion
        #region Properties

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

        /// <summary>
        /// Gets a value indicating whether this instance is a drag source.
        /// </summary>
        /// <value><c>true</c> if this instance is drag source; otherwise, <c>false</c>.</value>
        public override bool IsDragSource
        {
            get
            {
                // Link attached state variables can never be dragged.
                return false;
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
            // Raised when the parent object is renamed, because the label includes the parent's
            // name.
            this.NotifyOfPropertyChange(() => DisplayName);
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
            var other = obj as HiQnetLinkAttachedSVExplorerItem;
            if (other == null)
            {
                return base.CompareTo(obj);
            }

            var thisTag = this._model;
            var otherTag = other._model;
            // Either model being null falls back to the base ordering.
            if (thisTag == null || otherTag == null)
            {
                return base.CompareTo(obj);
            }

            // Attached state variables sort by address.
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
                // Rebuilt on every read from the model and its parent.
                return HiQnetThingLabelBuilder.GetLabel(_model, true, true);
            }

            set
            {
                // The label cannot be set; any assignment is reported as a failure and ignored.
                TelnetLog.Fail("Cannot set the display name of a link attached sv explorer item");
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
