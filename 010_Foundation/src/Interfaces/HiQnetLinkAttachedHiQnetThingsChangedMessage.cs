/*
 * A message that names a link, the keys of the HiQnet things it affects, and the kind of change.
 * The constructor sets all three, and the private setters keep code outside the class from
 * replacing them. The key sequence is kept as the reference the caller passed.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public class HiQnetLinkAttachedHiQnetThingsChangedMessage
    {
        public HiQnetLinkAttachedHiQnetThingsChangedMessage(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> affectedHiQnetThingKeys, LinkHiQnetThingChangeType type)
        {
            LinkKey = linkKey;
            AffectedHiQnetThingKeys = affectedHiQnetThingKeys;
            Type = type;
        }

        public IVenueElementKey LinkKey { get; private set; }
        public IEnumerable<IVenueElementKey> AffectedHiQnetThingKeys { get; private set; }
        public LinkHiQnetThingChangeType Type { get; private set; }
    }
}
