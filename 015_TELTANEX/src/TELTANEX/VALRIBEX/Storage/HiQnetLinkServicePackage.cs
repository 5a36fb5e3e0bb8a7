using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The managers the link code works with. The link and link folder managers are made here,
    /// since each of them takes this package.
    /// </summary>
    public class HiQnetLinkServicePackage : IHiQnetLinkServicePackage
    {
        public HiQnetLinkServicePackage(IHiQnetStateVariableCollectionManager hqStateVariableManager,
            IHiQnetObjectCollectionManager hqObjectManager,
            IHiQnetLinkEventService hqLinkEventService,
            IControlLinkManager controlLinkManager,
            IVenueElementKeyFactory keyFactory,
            IStateMachine stateMachine,
            IDiscoveryManager discoveryManager)
        {
            HQStateVariableManager = hqStateVariableManager;
            HQObjectManager = hqObjectManager;
            HQLinkEventService = hqLinkEventService;
            ControlLinkManager = controlLinkManager;
            HQLinkManager = new HiQnetLinkManager(this, keyFactory, stateMachine, discoveryManager);
            HQLinkFolderManager = new HiQnetLinkFolderManager(this, keyFactory);
        }

        public IHiQnetStateVariableCollectionManager HQStateVariableManager { get; private set; }

        public IHiQnetObjectCollectionManager HQObjectManager { get; private set; }

        public IHiQnetLinkEventService HQLinkEventService { get; private set; }

        public IControlLinkManager ControlLinkManager { get; private set; }

        public IHiQnetLinkManager HQLinkManager { get; private set; }

        public IHiQnetLinkFolderManager HQLinkFolderManager { get; private set; }

        /// <summary>
        /// Clears the links and folders of the venue; the event service keeps its subscribers.
        /// </summary>
        public void RevertToDefault()
        {
            HQLinkManager.RevertToDefault();
            HQLinkFolderManager.RevertToDefault();
        }
    }
}
