/*
 * These are property bags that carry what the go-online drivers and factory need. The PM bag is
 * the one PMGoOnlineDriver reads; GoOnlineDriverParms adds file, recall and venue services.
 */
using Foundation.Interfaces;
using System.ComponentModel;

namespace NetworkSynchronization
{
    public class PMGoOnlineDriverParms : IPMGoOnlineDriverParms
    {
        public ISubscribeParms SubscribeParms { get; set; }
        public INodeAggregator NodeAggregator { get; set; }
        public IDiscoveryManager DiscoveryManager { get; set; }
        /// <summary>
        /// Read through DiscoveryManager on every access, so DiscoveryManager must be set first;
        /// PMGoOnlineDriver's constructor reads this property.
        /// </summary>
        public IIQMessaging Messaging { get { return DiscoveryManager.NetMessaging; } }
        public ISynchronizeInvoke Synchronizer { get; set; }  //gui
        public bool IsUnitTesting { get; set; }
        public IPMGoOnlineDriverFactory PMGoOnlineDriverFactory { get; set; }
        public IPMNetworkSyncEvents NetworkSyncEvents { get; set; }
    }

    public class GoOnlineDriverParms : IGoOnlineDriverParms
    {
        public IFileSplitter FileSplitter { get; set; }
        public IBuildRecalls BuildRecalls { get; set; }
        public ISubscribeParms SubscribeParms { get; set; }
        public INodeAggregator NodeAggregator { get; set; }
        public IDiscoveryManager DiscoveryManager { get; set; }
        /// <summary>
        /// Uses the same derivation as above, so a null DiscoveryManager makes this throw
        /// NullReferenceException.
        /// </summary>
        public IIQMessaging Messaging { get { return DiscoveryManager.NetMessaging; } }
        public ISynchronizeInvoke Synchronizer { get; set; }  //gui
        public bool IsUnitTesting { get; set; }

        public IGoOnlineDriverFactory GoOnlineDriverFactory { get; set; }
        public IVenueFile VenueFile { get; set; }
    }
}
