/*
 * A message carrying a link's key and its kind of change; the constructor sets both once.
 */
namespace Foundation.Interfaces
{
    public class HiQnetLinkChangedMessage
    {
        public HiQnetLinkChangedMessage(IVenueElementKey linkKey, LinkChangeType type)
        {
            LinkKey = linkKey;
            Type = type;
        }

        public IVenueElementKey LinkKey { get; private set; }
        public LinkChangeType Type { get; private set; }
    }
}
