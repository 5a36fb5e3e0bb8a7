using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Holds the explorer's items by type and key, and keeps item collections up to date.
    /// </summary>
    public interface ITreeItemStore
    {
        void AddItemToStore(ITreeViewItem item, TreeItemType type);
        void RemoveItemFromStore(ITreeViewItem item, TreeItemType type);
        ITreeViewItem FindItemByKey(IVenueElementKey key, TreeItemType type);
        IVenueExplorerItem FindVenueItemByKey(IVenueElementKey key);
        ITreeViewItem FindRootByType(TreeItemType type);
        /// <summary>
        /// Keeps the given collection holding the store's items of the type.
        /// </summary>
        void SubscribeItemsToUpdate(TreeItemType type, IObservableCollection<ITreeViewItem> items);
    }
}
