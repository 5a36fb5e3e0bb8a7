/*
 * Groups a smaller set of services than GoOnlineMainParms, plus network sync events, into one
 * parameter object of plain auto-properties.
 */
namespace Foundation.Interfaces
{
    public class PMGoOnlineMainParms
    {
        public INodeAggregator nodeAggregator { get; set; }
        public IDiscoveryManager discoveryManager { get; set; }
        public IControlSynchronizationSession synchronizationRequestReporter { get; set; }
        public ICategorizeDevicesBySynchronizationNeeds deviceCategorizer { get; set; }
        public IIQMessaging messaging { get; set; }
        public ISubscribeParms subscribeParms { get; set; }
        public IPMNetworkSyncEvents NetworkSyncEvents { get; set; }
    }
}
