using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What a new control link is made from: its address (or none, for the next free one), key,
    /// name, link type, the kind of HiQnet thing it links and the keys of the things linked.
    /// </summary>
    public class HiQnetLinkCreationPackage
    {
        public uint? Address { get; set; }
        public IVenueElementKey Key { get; set; }
        public string Name { get; set; }
        public Enum LinkType { get; set; }
        public HiQnetThingType SupportedHiQnetThingType { get; set; }
        public List<IVenueElementKey> LinkedSVKeys { get; set; }
    }
}
