/*
 * Four subscription interfaces, one per device count (venue, discovered, matched, synced), each
 * register an IReceiveDeviceCountUpdates receiver. INotifyOfDeviceCount combines them, adds
 * SubscribeForAll and exposes the four current counts.
 */
namespace Foundation.Interfaces
{
    public interface INotifyOfDeviceCount : INotifyOfVenueDeviceCount, INotifyOfDiscoveredDeviceCount, INotifyOfMatchedDeviceCount, INotifyOfSyncedDeviceCount
    {
        void SubscribeForAll(IReceiveDeviceCountUpdates receiver);

        int VenueDeviceCount { get; }        
        int DiscoveredDeviceCount { get; }
        int MatchedDeviceCount { get; }
        int SyncedDeviceCount { get; }
    }

    public interface INotifyOfVenueDeviceCount
    {
        void SubscribeForVenueCount(IReceiveDeviceCountUpdates receiver);
    }

    public interface INotifyOfDiscoveredDeviceCount
    {
        void SubscribeForDiscoveredCount(IReceiveDeviceCountUpdates receiver);
    }

    public interface INotifyOfMatchedDeviceCount
    {
        void SubscribeForMatchedCount(IReceiveDeviceCountUpdates receiver);        
    }

    public interface INotifyOfSyncedDeviceCount
    {
        void SubscribeForSyncedCount(IReceiveDeviceCountUpdates receiver);
        /// <summary>
        /// The synced-count source also exposes a node online status handler.
        /// </summary>
        INodeOnlineStatusChangedHandler NodeOnlineHandler { get; }
    }


}
