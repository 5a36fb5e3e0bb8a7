using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Explorer
{
    using Foundation.Interfaces;
    using System.Collections;
    using System.ComponentModel;
    using Foundation;

    /// <summary>
    /// A helper utility class for dealing with ICollectionView objects.
    /// </summary>
    public class CollectionViewHelper
    {
        protected static readonly DisplayNameComparer _displayNameComparer;
		protected static readonly PrioritizedDisplayNameComparer _prioritizedDisplayNameComparer;
        protected static readonly VenueKeyComparer _venueKeyComparer;

        static CollectionViewHelper()
        {
            _displayNameComparer = new DisplayNameComparer();
			_prioritizedDisplayNameComparer = new PrioritizedDisplayNameComparer();
            _venueKeyComparer = new VenueKeyComparer();
        }

        /// <summary>
        /// Sorts the container's children recursively.
        /// </summary>
        /// <param name="items">
        /// The container's children.
        /// </param>
        /// <param name="sorter">
        /// The current sorter used to sort the items collection.
        /// </param>
        public static void RecursiveSort(ICollection<ITreeViewItem> items, IComparer sorter)
        {
            ApplyComparer(items, sorter);

            foreach (ITreeViewItem item in items)
            {
                InternalRecursiveSort(item.Children, sorter, item.AreChildrenSorted);
            }
        }

        private static void InternalRecursiveSort(ICollection<ITreeViewItem> items, IComparer sorter,
                                                  bool sortTheItems = true)
        {
            if (sortTheItems)
            {
                ApplyComparer(items, sorter);
            }

            foreach (ITreeViewItem item in items)
            {
                // Below the top level, only expanded branches are sorted again; collapsed ones are
                // sorted when they are opened.
                if (item.IsExpanded)
                {
                    InternalRecursiveSort(item.Children, sorter, item.AreChildrenSorted);
                }
            }
        }

        /// <summary>
        /// Applies the recursive filter to a collection of items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="explorerFilter">The explorer filter.</param>
        public static void RecursiveFilter(ICollection<ITreeViewItem> items, Predicate<object> filter, ExplorerFilter explorerFilter)
        {
            foreach (var item in items)
            {
                // The flags are set before the predicate is applied, because the view's filter can
                // read NeedsFilter while it evaluates items.
                item.NeedsFilter = item.IsFiltered(explorerFilter);
            }

            ApplyPredicate(items, filter);

            foreach (ITreeViewItem item in items)
            {
                if (!item.NeedsFilter)
                {
                    continue;
                }

                // Only items at the root or inside an expanded parent are visited, so hidden
                // branches are skipped.
                if (item.Parent == null || item.Parent.IsExpanded)
                    RecursiveFilter(item.Children, filter, explorerFilter);
            }
        }

        public static void RecursiveFilterForBLUBusSelection(ICollection<ITreeViewItem> items, Predicate<object> filter, ExplorerFilter explorerFilter)
        {
            ApplyPredicate(items, filter);
            foreach (ITreeViewItem item in items)
            {
                if (item.IsFiltered(explorerFilter))
                    RecursiveFilter(item.Children, filter, explorerFilter);
            }
        }

        /// <summary>
        /// Gets the comparer for a given enum flag value.
        /// </summary>
        /// <param name="sortBehavior">The sort behavior.</param>
        /// <returns>An instance of a Comparer that compared the explorer item view models.</returns>
        /// <remarks>For native performance, always use single-instance comparer types.</remarks>
        public static IComparer GetComparerFor(ExplorerSortDescriptions sortBehavior)
        {
            switch(sortBehavior)
            {
                case ExplorerSortDescriptions.VenueExplorerName:
                    return _displayNameComparer;
				case ExplorerSortDescriptions.PerformanceManagerPriority:
					return _prioritizedDisplayNameComparer;
                case ExplorerSortDescriptions.VenueKey:
                    return _venueKeyComparer;
                default:
                    return _displayNameComparer;
            }
        }

        /// <summary>
        /// Applies the custom sort comparer to the collection view returned via the Collection View bindable collection.
        /// </summary>
        /// <param name="items"> The container's children.</param>
        /// <param name="sorter"> The sorter to apply to the children.</param>
		public static void ApplyComparer(ICollection<ITreeViewItem> items, IComparer sorter)
        {
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(items) as ListCollectionView;
            TelnetLog.Assert(collectionView != null );
            // The view is cast directly with no null check, so items must be a list-backed
            // collection that WPF gives a ListCollectionView for.
            collectionView.CustomSort = sorter;
        }
        
        /// <summary>
        /// Applies a predicate to the observable collection.
        /// </summary>
        /// <param name="filter">The filter to apply to the collection.</param>
        public static void ApplyPredicate(ICollection<ITreeViewItem> items, Predicate<object> filter)
        {
            var collectionView = CollectionViewSource.GetDefaultView(items);
            TelnetLog.Assert(collectionView != null);
            collectionView.Filter = filter;
        }

        /// <summary>
        /// Refreshes the collection view for reorderings as a result of the IsExpanded property changing.
        /// </summary>
        /// <param name="collection">The collection to refresh.</param>
        public static void RefreshCollectionViewForItem(ICollection<ITreeViewItem> collection, ITreeViewItem item)
        {
			// in perf/manager the design/preview lets us rename explorer items
            IEditableCollectionView  collectionView = CollectionViewSource.GetDefaultView(collection) as IEditableCollectionView;
            // Editing and committing the item makes the view re-sort and re-filter that one item
            // without rebuilding the whole view.
            collectionView.EditItem( item ) ;
            collectionView.CommitEdit();
        }
  
    }
}
