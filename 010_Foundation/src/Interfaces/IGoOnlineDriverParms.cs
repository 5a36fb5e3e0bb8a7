/*
 * Read-only bundle of what a go-online driver needs: file splitter, recalls, subscriptions, node
 * aggregator, discovery, messaging, UI synchronizer, venue file, a unit-test flag and the factory.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IGoOnlineDriverParms
    {
        IFileSplitter FileSplitter { get; }
        IBuildRecalls BuildRecalls { get; }
        ISubscribeParms SubscribeParms { get; }
        INodeAggregator NodeAggregator { get; }
        IDiscoveryManager DiscoveryManager { get; }
        IIQMessaging Messaging { get; }
        ISynchronizeInvoke Synchronizer { get; }
        bool IsUnitTesting { get; }
        IGoOnlineDriverFactory GoOnlineDriverFactory { get; }
        IVenueFile VenueFile { get; }
    }
}
