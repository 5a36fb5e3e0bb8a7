using Foundation.Interfaces;
using System.ComponentModel;

namespace NetworkSynchronization
{
    /// <summary>
    /// Besides creating drivers, it lets a driver with no session of its own clear the shared
    /// PMGoOnlineMain instance.
    /// </summary>
    public class PMGoOnlineDriverFactory : IPMGoOnlineDriverFactory
    {
        public IGoOnlineDriver CreateGoOnlineDriver(IPMGoOnlineDriverParms parms){
            return new PMGoOnlineDriver(parms);
        }//CreateGoOnlineDriver

        public IPMGoOnlineDriverParms CreatePMGoOnlineDriverParms(
            bool isUnitTesting,
            INodeAggregator ncm,
            IDiscoveryManager dm,
            ISynchronizeInvoke gui, 
            ISubscribeParms subscribeParms,
            IPMNetworkSyncEvents pmNetworkSyncEvents)
        {
            // This local is unused; Messaging on the parms object is read from the discovery
            // manager on demand.
            var messaging = dm.NetMessaging;
            return new PMGoOnlineDriverParms
            {
                IsUnitTesting = isUnitTesting,
                DiscoveryManager = dm,
                NodeAggregator = ncm,
                SubscribeParms = subscribeParms,  
                Synchronizer = gui,
                PMGoOnlineDriverFactory = this,
                NetworkSyncEvents = pmNetworkSyncEvents
            };
        }//CreatePMGoOnlineDriverParms

        public void CancelAndDisposeOldGoOnlineMain()
        {
            // Clears the static instance so a later session does not reuse a stale one.
            PMGoOnlineMain.Instance = null;
        }
    }
}
