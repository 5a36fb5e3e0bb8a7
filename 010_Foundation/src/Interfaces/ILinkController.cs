/*
 * Contract for a disposable, XML-serialisable link controller that checks, attaches, lists and
 * detaches a set of things through the HQThings methods. It also exposes an on/off state variable,
 * link type values and a link object. CanAttachHQThings and HQThingsAreAppropriateForControlType
 * both return a bool for a candidate set, and AttachHQThings and DetachHQThings take the same kind
 * of set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface ILinkController : IDisposable, ILinqXml
    {
        IDeviceStateVariable OnOffStateVariable { get; set; }
        bool CanAttachHQThings(IEnumerable<IHiQnetThing> hqThings);
        void AttachHQThings(IEnumerable<IHiQnetThing> hqThings);
        IEnumerable<IHiQnetThing> GetHQThings();
        void DetachHQThings(IEnumerable<IHiQnetThing> hqThings);
        /// <summary>
        /// Because the element is passed by ref, an implementation may replace the caller's
        /// XElement reference, not only add children to it.
        /// </summary>
        void WriteDeviceConfigXML(ref XElement linksElement);
        UInt16 RALRAREXLinkType { get;}
        /// <summary>
        /// LinkType is typed as System.Enum, so an implementation may return a value of any enum
        /// type.
        /// </summary>
        Enum LinkType { get;}
        IHiQnetLinkObject HQLinkObject { get;}
        bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings);
    }
}
