/*
 * Represents one HiQnet link as both a HiQnet object and a HiQnet thing. It combines keying,
 * naming, XML streaming, safe-cut checks and the undoable edits from IHiQnetLinkModelUndo. It
 * reports the things in the link, the thing type it accepts, its on/off state variable and its
 * controller. It can write itself into device configuration XML and change its link type or
 * address.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Caliburn.Micro;
using Foundation.Enumerations;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkObject : IHiQnetObject, IDisposable, ISVParent, IQueryFromXmlReason, INameable, ISVObject, IStreamXml, IHiQnetThing, IHaveKey<IVenueElementKey>, IHaveChildrenThatNeedSafeCutCheck, IHiQnetLinkModelUndo, IWriteDeviceFormattedXML, ISafeCutCheck
    {
        HiQnetThingType SupportedHQThingType { get; set; }

        /// <summary>
        /// The link virtual device that holds this link.
        /// </summary>
        IHiQnetObject Parent { get; }

        IDeviceStateVariable LinkingOnOffSV { get; }

        bool CanAcceptHQThings(IEnumerable<IHiQnetThing> hqThings);

        bool CanConvertLink { get; }

        IEnumerable<IHiQnetThing> HQThingsInLink { get; }

        ILinkController LinkControl { get; }

        void WriteDeviceConfigXML(ref XElement linksElem);

        void SetLinkType(Enum newType);

        void SetAddressWithoutNotificationOrVDCorrection(uint newAddress);
    }
}
