/*
 * Node that supplies a link virtual device, checks which link types it accepts and picks markers.
 */
namespace Foundation.Interfaces
{
    public interface ICanHostHiQnetLinks : INode
    {
        IHiQnetLinkVirtualDevice GetLinkingVirtualDevice();

        bool CanAcceptLinkForHiQnetThingType(HiQnetThingType type);

        void PickNewMarker(string reason);
    }
}
