using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Controls;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;

namespace Explorer.ViewModels
{
    /// <summary>
    /// The explorer pane: the venue, discovered, link, preset, application-node, room-combine and
    /// folder trees side by side, sorted by name (by priority in the performance manager) and
    /// filtered by the explorer filter of the current mode and by the search criteria. The shell
    /// docks it on the left.
    /// </summary>
    public class ExplorerViewModel : AuxiliaryScreen, IExplorer, IWindowViewModel
    {
        private readonly ITreeItemStore _store;
        private readonly ICommonRemoteFactory _commonRemoteFactory;
        private IWindowRemote _remote;
        private readonly BindableCollection<ITreeViewItem> _items = new BindableCollection<ITreeViewItem>();
        private readonly BindableCollection<ITreeViewItem> _discovered = new BindableCollection<ITreeViewItem>();
        // The pane's own filter: venue devices with their objects (FilterObjects unset) and
        // parameters, the Application root, and the presets tree, whose root has its own condition.
        private ExplorerFilter _filter = ExplorerFilter.Apparatus | ExplorerFilter.StateVariable
            | ExplorerFilter.Documents | ExplorerFilter.PresetModel;

        public ExplorerViewModel(ITreeItemStore store, ICommonRemoteFactory commonRemoteFactory)
        {
            _store = store;
            _commonRemoteFactory = commonRemoteFactory;
            DisplayName = "Explorer";

            foreach (TreeItemType type in Enum.GetValues(typeof(TreeItemType)))
                _store.SubscribeItemsToUpdate(type, _items);
            _store.SubscribeItemsToUpdate(TreeItemType.Discovered, _discovered);
        }

        #region IWindowViewModel

        /// <summary>
        /// Made when the pane is first shown: the remote reaches the window manager, which the
        /// trees themselves do not need.
        /// </summary>
        public IWindowRemote Remote
        {
            get { return _remote ?? (_remote = _commonRemoteFactory.CreateRemote(() => this)); }
        }

        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(false, PaneLocation.DockedLeft, true, false, false, false, false, false, null); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.DontCare; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }

        #endregion

        /// <summary>The top items of every tree, as the view shows them.</summary>
        public IObservableCollection<ITreeViewItem> Items
        {
            get { return _items; }
        }

        public ExplorerFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                NotifyOfPropertyChange(() => Filter);
                RefreshFilter();
            }
        }

        /// <summary>Shows the items that pass the explorer filter and match the search.</summary>
        public Predicate<object> Predicate
        {
            get
            {
                return o =>
                {
                    var item = o as ITreeViewItem;
                    return item != null && item.NeedsFilter && item.IsMatch;
                };
            }
        }

        public IEnumerable<ITreeViewItem> SelectedItems
        {
            get { return AllItems(_items).Where(item => item.IsSelected); }
        }

        public ITreeViewItem FindItemByKey(IVenueElementKey key, TreeItemType type)
        {
            return _store.FindItemByKey(key, type);
        }

        public IVenueExplorerItem FindVenueItemByKey(IVenueElementKey key)
        {
            return _store.FindVenueItemByKey(key);
        }

        /// <summary>The item of the discovered tree of the given type and name, or null.</summary>
        public IVenueExplorerItem FindDiscoveredByName(string name, Type type)
        {
            return AllItems(_discovered).OfType<IVenueExplorerItem>()
                .FirstOrDefault(item => type.IsInstanceOfType(item) && item.DisplayName == name);
        }

        public IVenueExplorerItem FindDiscoveredByKey(IVenueElementKey key)
        {
            return _store.FindItemByKey(key, TreeItemType.Discovered) as IVenueExplorerItem;
        }

        public ITreeViewItem FindRootByType(TreeItemType type)
        {
            return _store.FindRootByType(type);
        }

        /// <summary>
        /// Puts the item into its tree; then sorts and refreshes the filter when asked, or marks
        /// them for the end of the current suspend.
        /// </summary>
        public void AddItemToStore(ITreeViewItem item, TreeItemType type, bool sort, bool refreshFilter)
        {
            _store.AddItemToStore(item, type);
            SortAndRefresh(sort, refreshFilter);
        }

        public void RemoveItemFromStore(ITreeViewItem item, TreeItemType type, bool sort, bool refreshFilter)
        {
            _store.RemoveItemFromStore(item, type);
            SortAndRefresh(sort, refreshFilter);
        }

        public void Sort()
        {
            var sortBy = ApplicationState.IsPerformanceManager
                ? ExplorerSortDescriptions.PerformanceManagerPriority
                : ExplorerSortDescriptions.VenueExplorerName;
            CollectionViewHelper.RecursiveSort(_items, CollectionViewHelper.GetComparerFor(sortBy));
        }

        public void RefreshFilter()
        {
            CollectionViewHelper.RecursiveFilter(_items, Predicate, _filter);
        }

        private void SortAndRefresh(bool sort, bool refreshFilter)
        {
            bool suspended = VERefreshSuspendAction.IsSuspended();
            if (sort)
            {
                if (suspended)
                    VERefreshSuspendAction.MarkForSort(this);
                else
                    Sort();
            }

            if (refreshFilter)
            {
                if (suspended)
                    VERefreshSuspendAction.MarkForRefresh(this);
                else
                    RefreshFilter();
            }
        }

        private static IEnumerable<ITreeViewItem> AllItems(IEnumerable<ITreeViewItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in AllItems(item.Children))
                    yield return child;
            }
        }
    }
}
