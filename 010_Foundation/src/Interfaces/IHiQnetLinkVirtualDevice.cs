/*
 * A virtual device that holds HiQnet links. It creates link objects for an address and an optional
 * key, hands out object indexes, adds, removes and lists links, and writes them into device
 * configuration XML. ParentHostNode gives the node that hosts it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkVirtualDevice : IVirtualDevice, IHiQnetObject, IDisposable, ISVParent, IQueryFromXmlReason, INameable, ISVObject, IStreamXml, IHiQnetThing, IHaveKey<IVenueElementKey>, IHaveChildrenThatNeedSafeCutCheck
    {
        IHiQnetLinkObject LinkObjectFactory(uint address, IVenueElementKey key = null);

        uint GetNextObjectIndex();

        void RemoveLink(IHiQnetLinkObject link);

        void AddLink(IHiQnetLinkObject link);

        IEnumerable<IHiQnetLinkObject> LinkModels { get; }

        void WriteDeviceConfigXML(ref XElement linksElem);

        ICanHostHiQnetLinks ParentHostNode { get; }
    }
}
