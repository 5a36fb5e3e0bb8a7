using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Explorer.Tools
{
    /// <summary>
    /// Holds the explorer's trees, one per tree type: the top items of each tree, and every item
    /// that has a venue key, for lookup by key. Collections subscribed to a tree type receive its
    /// top items. It also counts the venue and the discovered devices in the trees and reports the
    /// counts to their subscribers.
    /// </summary>
    public class ExplorerStore : ITreeItemStore, INotifyOfVenueDeviceCount, INotifyOfDiscoveredDeviceCount
    {
        private readonly Dictionary<TreeItemType, List<ITreeViewItem>> _roots = new Dictionary<TreeItemType, List<ITreeViewItem>>();
        private readonly Dictionary<TreeItemType, Dictionary<IVenueElementKey, ITreeViewItem>> _items = new Dictionary<TreeItemType, Dictionary<IVenueElementKey, ITreeViewItem>>();
        private readonly Dictionary<TreeItemType, List<IObservableCollection<ITreeViewItem>>> _subscribers = new Dictionary<TreeItemType, List<IObservableCollection<ITreeViewItem>>>();
        private readonly List<IReceiveDeviceCountUpdates> _venueCountReceivers = new List<IReceiveDeviceCountUpdates>();
        private readonly List<IReceiveDeviceCountUpdates> _discoveredCountReceivers = new List<IReceiveDeviceCountUpdates>();

        /// <summary>
        /// An item with a parent goes into its parent's children, one without becomes a top item
        /// of the tree. The item and its children become findable by key.
        /// </summary>
        public void AddItemToStore(ITreeViewItem item, TreeItemType type)
        {
            if (item.Parent == null)
            {
                RootsOf(type).Add(item);
                foreach (var subscriber in SubscribersOf(type))
                    subscriber.Add(item);
            }
            else if (!item.Parent.Children.Contains(item))
            {
                item.Parent.Children.Add(item);
            }

            Register(item, ItemsOf(type));
            NotifyCounts(type);
        }

        /// <summary>
        /// Takes the item and its children out of the tree and out of the lookup.
        /// </summary>
        public void RemoveItemFromStore(ITreeViewItem item, TreeItemType type)
        {
            if (item.Parent == null)
            {
                RootsOf(type).Remove(item);
                foreach (var subscriber in SubscribersOf(type))
                    subscriber.Remove(item);
            }
            else
            {
                item.Parent.Children.Remove(item);
            }

            Unregister(item, ItemsOf(type));
            NotifyCounts(type);
        }

        public ITreeViewItem FindItemByKey(IVenueElementKey key, TreeItemType type)
        {
            ITreeViewItem item;
            return key != null && ItemsOf(type).TryGetValue(key, out item) ? item : null;
        }

        public IVenueExplorerItem FindVenueItemByKey(IVenueElementKey key)
        {
            return FindItemByKey(key, TreeItemType.Venue) as IVenueExplorerItem;
        }

        /// <summary>The first top item of the tree, or null while the tree is empty.</summary>
        public ITreeViewItem FindRootByType(TreeItemType type)
        {
            return RootsOf(type).FirstOrDefault();
        }

        /// <summary>
        /// The collection gets the tree's present top items now and those added or removed later.
        /// </summary>
        public void SubscribeItemsToUpdate(TreeItemType type, IObservableCollection<ITreeViewItem> items)
        {
            SubscribersOf(type).Add(items);
            foreach (var root in RootsOf(type))
            {
                if (!items.Contains(root))
                    items.Add(root);
            }
        }

        public void SubscribeForVenueCount(IReceiveDeviceCountUpdates receiver)
        {
            _venueCountReceivers.Add(receiver);
            receiver.DeviceCountChanged(DeviceState.Venue, VenueDeviceCount);
        }

        public void SubscribeForDiscoveredCount(IReceiveDeviceCountUpdates receiver)
        {
            _discoveredCountReceivers.Add(receiver);
            receiver.DeviceCountChanged(DeviceState.Discovered, DiscoveredDeviceCount);
        }

        /// <summary>The venue devices in the venue tree.</summary>
        public int VenueDeviceCount
        {
            get { return ItemsOf(TreeItemType.Venue).Values.Count(item => item.Model is IVenueDevice); }
        }

        /// <summary>The discovered devices in the discovered tree.</summary>
        public int DiscoveredDeviceCount
        {
            get { return ItemsOf(TreeItemType.Discovered).Values.Count(item => item.Model is IDiscoveredDeviceModel); }
        }

        private void NotifyCounts(TreeItemType type)
        {
            if (type == TreeItemType.Venue)
            {
                int count = VenueDeviceCount;
                foreach (var receiver in _venueCountReceivers)
                    receiver.DeviceCountChanged(DeviceState.Venue, count);
            }
            else if (type == TreeItemType.Discovered)
            {
                int count = DiscoveredDeviceCount;
                foreach (var receiver in _discoveredCountReceivers)
                    receiver.DeviceCountChanged(DeviceState.Discovered, count);
            }
        }

        private static void Register(ITreeViewItem item, Dictionary<IVenueElementKey, ITreeViewItem> items)
        {
            var designated = item as IUniqueDesignation<IVenueElementKey>;
            if (designated != null && designated.ID != null)
                items[designated.ID] = item;

            foreach (ITreeViewItem child in item.Children)
                Register(child, items);
        }

        private static void Unregister(ITreeViewItem item, Dictionary<IVenueElementKey, ITreeViewItem> items)
        {
            var designated = item as IUniqueDesignation<IVenueElementKey>;
            ITreeViewItem stored;
            if (designated != null && designated.ID != null && items.TryGetValue(designated.ID, out stored) && ReferenceEquals(stored, item))
                items.Remove(designated.ID);

            foreach (ITreeViewItem child in item.Children)
                Unregister(child, items);
        }

        private List<ITreeViewItem> RootsOf(TreeItemType type)
        {
            List<ITreeViewItem> roots;
            if (!_roots.TryGetValue(type, out roots))
                _roots[type] = roots = new List<ITreeViewItem>();
            return roots;
        }

        private Dictionary<IVenueElementKey, ITreeViewItem> ItemsOf(TreeItemType type)
        {
            Dictionary<IVenueElementKey, ITreeViewItem> items;
            if (!_items.TryGetValue(type, out items))
                _items[type] = items = new Dictionary<IVenueElementKey, ITreeViewItem>();
            return items;
        }

        private List<IObservableCollection<ITreeViewItem>> SubscribersOf(TreeItemType type)
        {
            List<IObservableCollection<ITreeViewItem>> subscribers;
            if (!_subscribers.TryGetValue(type, out subscribers))
                _subscribers[type] = subscribers = new List<IObservableCollection<ITreeViewItem>>();
            return subscribers;
        }
    }

    /// <summary>
    /// The explorer items' shared lookup service; the items reach it through the container.
    /// </summary>
    public class ExplorerItemLookup : IExplorerItemLookup
    {
    }
}
