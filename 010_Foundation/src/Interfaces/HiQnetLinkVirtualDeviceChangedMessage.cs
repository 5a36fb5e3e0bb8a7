/*
 * A message naming a link virtual device by key, with its change type. The constructor sets both,
 * and the private setters allow changes only inside the class.
 */
namespace Foundation.Interfaces
{
    public class HiQnetLinkVirtualDeviceChangedMessage
    {
        public HiQnetLinkVirtualDeviceChangedMessage(IVenueElementKey linkVirtualDeviceKey, LinkVirtualDeviceChangeType type)
        {
            LinkVirtualDeviceKey = linkVirtualDeviceKey;
            Type = type;
        }

        public IVenueElementKey LinkVirtualDeviceKey { get; private set; }
        public LinkVirtualDeviceChangeType Type { get; private set; }
    }
}
