using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The explorer tree: its items by key and type, the selected items, and its sort and filter.
    /// </summary>
    public interface IExplorer
    {
        IEnumerable<ITreeViewItem> SelectedItems { get; }
        ExplorerFilter Filter { get; set; }
        Predicate<object> Predicate { get; }

        ITreeViewItem FindItemByKey(IVenueElementKey key, TreeItemType type);
        IVenueExplorerItem FindVenueItemByKey(IVenueElementKey key);
        IVenueExplorerItem FindDiscoveredByName(string name, Type type);
        IVenueExplorerItem FindDiscoveredByKey(IVenueElementKey key);
        ITreeViewItem FindRootByType(TreeItemType type);
        void AddItemToStore(ITreeViewItem item, TreeItemType type, bool sort, bool refreshFilter);
        void RemoveItemFromStore(ITreeViewItem item, TreeItemType type, bool sort, bool refreshFilter);
        void Sort();
        void RefreshFilter();
    }
}
