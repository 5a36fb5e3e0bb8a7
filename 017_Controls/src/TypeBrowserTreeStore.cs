/*
 * Keeps a tree of browser items as one flat observable list, in which each item's Level gives its
 * depth and its descendants follow it directly. When an item's IsExpanded changes, the
 * property-change handler either inserts the item's Children right after it or removes the run of
 * deeper rows that follow it. The store subscribes to an item's PropertyChanged when the item
 * enters the list and unsubscribes when it leaves. This keeps subscriptions in step with the
 * visible rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using System.Collections.ObjectModel;

namespace Controls
{
    public class TypeBrowserTreeStore : ITypeBrowserTreeStore
    {
        private ObservableCollection<ITypeBrowserTreeItem> _items = new ObservableCollection<ITypeBrowserTreeItem>();
        /// <summary>
        /// Only stored and returned by the property below.
        /// </summary>
        private string[] _searchType;

        public ObservableCollection<ITypeBrowserTreeItem> Items
        {
            get { return _items; }
        }

        public string[] SearchExtensionTypes
        {
            get { return _searchType; }
            set { _searchType = value; }
        }

        /// <summary>
        /// Adds the item at level 0. With sort set, the list is rebuilt from drive and CD-ROM roots
        /// alone, ordered by Name. If the new item is neither, it is left out of the list, and the
        /// Contains check in PopulateChildren turns the final expand step into a no-op.
        /// </summary>
        public void AddRootItem(ITypeBrowserTreeItem treeItem, bool sort = false)
        {
            treeItem.Level = 0;
            treeItem.PropertyChanged += OnTreeItemPropertyChanged;
            _items.Add(treeItem);

            if (sort)
            {
                var drives = new List<ITypeBrowserTreeItem>();
                foreach (var item in _items)
                {
                    if (item.IsDrive || item.IsCDRom)
                        drives.Add(item);
                }

                // Each drive is collapsed, so that after the rebuild leaves only root rows, no
                // drive still shows as expanded.
                drives.ForEach(item => { item.IsExpanded = false; });

                var sortedDrives = drives.OrderBy(x => x.Name).ToList();

                _items.Clear();

                foreach (var drive in sortedDrives)
                    _items.Add(drive);
            }

            if (treeItem.IsExpanded)
                PopulateChildren(treeItem);
        }

        public void AddRootItems(IEnumerable<ITypeBrowserTreeItem> treeItems)
        {
            foreach (var treeItem in treeItems)
            {
                AddRootItem(treeItem, false);
            }
        }

        public void ClearAll()
        {
            _items.Clear();
        }

        /// <summary>
        /// Does nothing for items not in the list. This lets it be called freely from handlers and
        /// from the recursion below.
        /// </summary>
        private void PopulateChildren(ITypeBrowserTreeItem treeItem)
        {
            if (_items.Contains(treeItem))
            {
                var index = _items.IndexOf(treeItem);
                // If the next row is deeper, the children are already present, and inserting again
                // would duplicate them. Example: item at index 3 with Level 0 and index 4 with
                // Level 1 returns here.
                if (index != _items.Count - 1)
                {
                    if (_items[index + 1].Level > treeItem.Level)
                        return;
                }

                var items = treeItem.Children;

                var pos = 0;
                foreach (ITypeBrowserTreeItem child in items)
                {
                    child.PropertyChanged += OnTreeItemPropertyChanged;
                    child.Level = treeItem.Level + 1;
                    // Inserting at index+pos+1 keeps the children in their source order directly
                    // under the parent.
                    _items.Insert(index + pos + 1, child);
                    pos += 1;
                }

                // Expansion of grandchildren runs only after all children are placed. Each
                // recursive call looks up the child's current index, so its rows push later
                // siblings down.
                foreach (ITypeBrowserTreeItem child in items)
                {
                    // check to see if this item should be expanded
                    if (child.IsExpanded && treeItem.IsDirectory)
                        PopulateChildren(child);
                }
            }
        }

        private void OnTreeItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                var treeItem = (ITypeBrowserTreeItem)sender;
                if (treeItem.IsExpanded)
                    PopulateChildren(treeItem);
                else
                    ClearChildren(treeItem);
            }
        }

        /// <summary>
        /// Removes the rows that follow the item while they are deeper than it, stopping at the
        /// first sibling or shallower row. Index is not advanced because RemoveAt shifts the next
        /// row into place.
        /// </summary>
        private void ClearChildren(ITypeBrowserTreeItem treeItem)
        {
            if (_items.Contains(treeItem))
            {
                var index = _items.IndexOf(treeItem) + 1;
                while (index < _items.Count && _items[index].Level > treeItem.Level)
                {
                    _items[index].IsSelected = false;
                    _items[index].PropertyChanged -= OnTreeItemPropertyChanged;
                    _items.RemoveAt(index);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Descendant rows are cleared and unsubscribed before the node itself is removed.
        /// </summary>
        public void RemoveNode(ITypeBrowserTreeItem treeItem)
        {
            ClearChildren(treeItem);
            if (_items.Contains(treeItem))
            {
                treeItem.PropertyChanged -= OnTreeItemPropertyChanged;
                _items.Remove(treeItem);
            }
        }

        /// <summary>
        /// For a non-directory the item is only marked collapsed. For an expanded directory, its
        /// rows are cleared first, because PopulateChildren returns early when a deeper row
        /// follows, and then rebuilt from the current Children.
        /// </summary>
        public void RepopulateChildren(ITypeBrowserTreeItem treeItem)
        {
            if (!treeItem.IsDirectory)
            {
                treeItem.IsExpanded = false;
                return;
            }

            if (treeItem.IsExpanded && _items.Contains(treeItem))
            {
                ClearChildren(treeItem);
                PopulateChildren(treeItem);
            }
        }

        /// <summary>
        /// Unsubscribes and disposes every row currently in the list, including expanded
        /// descendants, then empties it.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in _items)
            {
                item.PropertyChanged -= OnTreeItemPropertyChanged;
                item.Dispose();
            }
            _items.Clear();
        }
    }
}
