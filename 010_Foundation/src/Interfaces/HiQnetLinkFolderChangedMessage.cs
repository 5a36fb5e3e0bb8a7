/*
 * A message carrying a link folder's key and its change type, both set by the constructor and
 * read-only outside the class.
 */
namespace Foundation.Interfaces
{
    public class HiQnetLinkFolderChangedMessage
    {
        public HiQnetLinkFolderChangedMessage(IVenueElementKey linkFolderKey, LinkFolderChangeType type)
        {
            LinkFolderKey = linkFolderKey;
            Type = type;
        }

        public IVenueElementKey LinkFolderKey { get; private set; }
        public LinkFolderChangeType Type { get; private set; }
    }
}
