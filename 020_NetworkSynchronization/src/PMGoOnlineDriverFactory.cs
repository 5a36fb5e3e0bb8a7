/*
 * Builds go-online drivers and their parameter bags. Both creation paths end in a
 * PMGoOnlineDriver; the IGoOnlineDriverParms path first converts its parameters to the PM form.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using System.ComponentModel;

namespace NetworkSynchronization
{
    /// <summary>
    /// Besides creating drivers, it lets a driver with no session of its own clear the shared
    /// PMGoOnlineMain instance. Drivers asked for through IGoOnlineDriverFactory signal the
    /// program's sync events too.
    /// </summary>
    public class PMGoOnlineDriverFactory : IPMGoOnlineDriverFactory, IGoOnlineDriverFactory
    {
        private readonly IPMNetworkSyncEvents _pmNetworkSyncEvents;

        public PMGoOnlineDriverFactory(IPMNetworkSyncEvents pmNetworkSyncEvents)
        {
            _pmNetworkSyncEvents = pmNetworkSyncEvents;
        }

        /// <summary>
        /// Takes the parameters as they are, with no null check here; the driver's constructor
        /// throws on null.
        /// </summary>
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
            // dm must not be null, since its messaging is read here; the bag also derives
            // Messaging from dm again on each read.
            var messaging = dm.NetMessaging;
            // Setting PMGoOnlineDriverFactory to this lets the driver reach
            // CancelAndDisposeOldGoOnlineMain when it has no session to cancel.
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

        public IGoOnlineDriver CreateGoOnlineDriver(IGoOnlineDriverParms parms)
        {
            // FileSplitter, BuildRecalls, VenueFile and the bag's factory are dropped, and the
            // sync events come from this factory rather than from parms.
            return CreateGoOnlineDriver(CreatePMGoOnlineDriverParms(parms.IsUnitTesting, parms.NodeAggregator, parms.DiscoveryManager,
                parms.Synchronizer, parms.SubscribeParms, _pmNetworkSyncEvents));
        }

        public IGoOnlineDriverParms CreateGoOnlineDriverParms(bool isUnitTesting, INodeAggregator ncm, IDiscoveryManager dm, ISynchronizeInvoke gui,
            IBuildRecalls buildRecalls, IFileSplitter fileSplitter, ISubscribeParms subscribeParms, IVenueFile venueFile)
        {
            // Every argument is stored as given, with no null checks.
            return new GoOnlineDriverParms
            {
                IsUnitTesting = isUnitTesting,
                NodeAggregator = ncm,
                DiscoveryManager = dm,
                Synchronizer = gui,
                BuildRecalls = buildRecalls,
                FileSplitter = fileSplitter,
                SubscribeParms = subscribeParms,
                VenueFile = venueFile,
                GoOnlineDriverFactory = this
            };
        }

        public IApplicationMenuViewModel GetApplicationMenuViewModelInstance()
        {
            // Resolved from the Caliburn.Micro IoC container on each call, so the instance
            // returned depends on how that type is registered there.
            return IoC.Get<IApplicationMenuViewModel>();
        }

        public void CancelAndDisposeOldGoOnlineMain()
        {
            // The whole effect of this method is to assign null to the static
            // PMGoOnlineMain.Instance property.
            PMGoOnlineMain.Instance = null;
        }
    }
}
