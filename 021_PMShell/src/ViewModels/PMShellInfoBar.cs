/*
 * Relays device counts for four device states from upstream sources to any number of downstream
 * receivers. The constructor registers this object with the venue, discovered and matched count
 * sources, while synced counts arrive through the node online-status handler, which reads the
 * aggregator's online count. Each incoming count is cached in a property and then pushed to the
 * receivers registered for that state. Receivers are held by weak references, so registering does
 * not keep them alive, and collected ones are skipped when notifying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace PMShell.ViewModels
{
    public class PMShellInfoBar : INotifyOfDeviceCount, IReceiveDeviceCountUpdates
    {
        private readonly INodeEvents _nodeEvents;
        private readonly INodeAggregator _nodeAggregator;

        // Something is subscribed to a particular device state count.
        // When we get a new count, we notify the subscribers
        private List<WeakReference> _venueDeviceCountSubscribers;
        private List<WeakReference> _discoveredDeviceCountSubscribers;
        private List<WeakReference> _matchedDeviceCountSubscribers;
        private List<WeakReference> _syncedDeviceCountSubscribers;

        public PMShellInfoBar(INodeAggregator nodeAggregator, INodeEvents nodeEvents, INotifyOfVenueDeviceCount notifyVenueDevice, INotifyOfDiscoveredDeviceCount notifyDiscoveredDevice, IPMVenueViewModel pmVenueViewModel)
        {
            _nodeEvents = nodeEvents;
            _nodeAggregator = nodeAggregator;
            notifyVenueDevice.SubscribeForVenueCount(this);
            notifyDiscoveredDevice.SubscribeForDiscoveredCount(this);
            // The venue view model only supplies matched counts if it implements
            // INotifyOfMatchedDeviceCount; otherwise the assert reports it and construction
            // continues without matched updates.
            INotifyOfMatchedDeviceCount n = pmVenueViewModel as INotifyOfMatchedDeviceCount;
            TelnetLog.Assert(n != null);
            if (n != null)
                n.SubscribeForMatchedCount(this);

            _venueDeviceCountSubscribers = new List<WeakReference>();
            _discoveredDeviceCountSubscribers = new List<WeakReference>();
            _matchedDeviceCountSubscribers = new List<WeakReference>();
            _syncedDeviceCountSubscribers = new List<WeakReference>();
        }
        /// <summary>
        /// Any node's status change recomputes the synced count from the aggregator's total, so the
        /// node argument itself is not read.
        /// </summary>
        private void NodeOnlineStatusChanged(INode node)
        {
            DeviceCountChanged(DeviceState.Synced, _nodeAggregator.OnlineDeviceCount);
        }

        public INodeOnlineStatusChangedHandler NodeOnlineHandler
        {
            get
            {
                // The private method is returned as a handler by method-group conversion; whatever
                // invokes it drives the synced count.
                return NodeOnlineStatusChanged;
            }
        }

        /// <summary>
        /// Calling this more than once is harmless because AddSubscriberToList skips receivers
        /// already present.
        /// </summary>
        public void SubscribeForAll(IReceiveDeviceCountUpdates receiver)
        {
            SubscribeForVenueCount(receiver);
            SubscribeForMatchedCount(receiver);
            SubscribeForDiscoveredCount(receiver);
            SubscribeForSyncedCount(receiver);
        }

        public void SubscribeForVenueCount(IReceiveDeviceCountUpdates receiver)
        {
            AddSubscriberToList(receiver, _venueDeviceCountSubscribers);
        }

        public void SubscribeForDiscoveredCount(IReceiveDeviceCountUpdates receiver)
        {
            AddSubscriberToList(receiver, _discoveredDeviceCountSubscribers);
        }

        public void SubscribeForMatchedCount(IReceiveDeviceCountUpdates receiver)
        {
            AddSubscriberToList(receiver, _matchedDeviceCountSubscribers);
        }

        public void SubscribeForSyncedCount(IReceiveDeviceCountUpdates receiver)
        {
            AddSubscriberToList(receiver, _syncedDeviceCountSubscribers);
        }

        /// <summary>
        /// Add the given receiver to the given list IF not already subscribed
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="list"></param>
        private void AddSubscriberToList(IReceiveDeviceCountUpdates receiver, List<WeakReference> list)
        {
            // Compares each stored target with the receiver using its equality; entries whose
            // target was collected have a null target and never match a live receiver.
            if(!list.Any(x => Equals(x.Target, receiver)))
                list.Add(new WeakReference(receiver));
        }

        public void DeviceCountChanged(DeviceState state, int newCount)
        {
            // Stays null for a state not listed below, in which case no count is cached and the
            // assert reports it.
            List<WeakReference> listToSubscribe = null;
            switch (state)
            {
                case DeviceState.Venue:
                    VenueDeviceCount = newCount;
                    listToSubscribe = _venueDeviceCountSubscribers;
                    break;
                case DeviceState.Discovered:
                    DiscoveredDeviceCount = newCount;
                    listToSubscribe = _discoveredDeviceCountSubscribers;
                    break;
                case DeviceState.Matched:
                    MatchedDeviceCount = newCount;
                    listToSubscribe = _matchedDeviceCountSubscribers;
                    break;
                case DeviceState.Synced:
                    SyncedDeviceCount = newCount;
                    listToSubscribe = _syncedDeviceCountSubscribers;
                    break;
                default:
                    break;
            }

            TelnetLog.Assert(listToSubscribe != null, "Could not find an appropriate list of subscribers to notify of a device count change.");
            NotifySubscribers(listToSubscribe, newCount, state);
        }

        private void NotifySubscribers(List<WeakReference> weakReferences, int newCount, DeviceState state)
        {
            // Entries whose target has been collected have a null target and fail the type test,
            // so they are skipped; for example, three entries with one collected give two calls.
            var receivers = weakReferences.Where(x => x.Target is IReceiveDeviceCountUpdates).Select(x => x.Target as IReceiveDeviceCountUpdates);
            foreach (var receiver in receivers)
            {
                receiver.DeviceCountChanged(state, newCount);
            }
        }
        #region Properties
        /// <summary>
        /// Each holds the last count received for its state, 0 until the first update.
        /// </summary>
        public int VenueDeviceCount { get; private set; }
        public int DiscoveredDeviceCount { get; private set; }
        public int MatchedDeviceCount { get; private set; }
        public int SyncedDeviceCount { get; private set; }
        #endregion
    }
}
