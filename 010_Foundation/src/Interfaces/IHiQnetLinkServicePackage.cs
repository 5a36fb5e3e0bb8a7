
/*
 * Bundles the six services that link code works with behind one dependency: state variable and
 * object collections, link events, control links, links and link folders.
 */
namespace Foundation.Interfaces
{
    public interface IHiQnetLinkServicePackage : IHaveDefaultState, IDependency
    {
        IHiQnetStateVariableCollectionManager HQStateVariableManager { get; }

        IHiQnetObjectCollectionManager HQObjectManager { get; }

        IHiQnetLinkEventService HQLinkEventService { get; }

        IControlLinkManager ControlLinkManager { get; }

        IHiQnetLinkManager HQLinkManager { get; }

        IHiQnetLinkFolderManager HQLinkFolderManager { get; }
    }
}
