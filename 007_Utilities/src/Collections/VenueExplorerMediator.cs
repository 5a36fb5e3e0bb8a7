using System;
using Foundation;
using Foundation.Interfaces;

namespace Utilities.Collections
{
    /// <summary>
    /// Keeps the explorer's venue tree in step with the venue: an element added to the venue gets
    /// its explorer item, a removed element loses it, and a renamed element's item is re-sorted.
    /// </summary>
    public class VenueExplorerMediator : IStartupDependency, IDisposable
    {
        private readonly INodeEvents _nodeEvents;
        private readonly IExplorer _explorer;
        private readonly IExplorerItemFactory _itemFactory;

        public VenueExplorerMediator(INodeEvents nodeEvents, IExplorer explorer, IExplorerItemFactory itemFactory)
        {
            if (nodeEvents == null || explorer == null || itemFactory == null)
                throw new ArgumentNullException("VenueExplorerMediator constructor");

            _nodeEvents = nodeEvents;
            _explorer = explorer;
            _itemFactory = itemFactory;
        }

        public void Start()
        {
            _nodeEvents.ElementAdded += OnElementAdded;
            _nodeEvents.ElementRemoved += OnElementRemoved;
            _nodeEvents.ElementNameChanged += OnElementNameChanged;
        }

        public void Dispose()
        {
            _nodeEvents.ElementAdded -= OnElementAdded;
            _nodeEvents.ElementRemoved -= OnElementRemoved;
            _nodeEvents.ElementNameChanged -= OnElementNameChanged;
        }

        private void OnElementAdded(IVenueItem item)
        {
            // The factory answers null for elements that have no explorer item.
            var explorerItem = _itemFactory.CreateVenueExplorerItem(item.Key);
            if (explorerItem != null)
                _explorer.AddItemToStore(explorerItem, TreeItemType.Venue, true, true);
        }

        private void OnElementRemoved(IVenueItem item)
        {
            var explorerItem = _explorer.FindVenueItemByKey(item.Key);
            if (explorerItem != null)
                _explorer.RemoveItemFromStore(explorerItem, TreeItemType.Venue, false, true);
        }

        private void OnElementNameChanged(IVenueItem item, string oldName, string newName)
        {
            if (_explorer.FindVenueItemByKey(item.Key) != null)
            {
                if (VERefreshSuspendAction.IsSuspended())
                    VERefreshSuspendAction.MarkForSort(_explorer);
                else
                    _explorer.Sort();
            }
        }
    }
}
