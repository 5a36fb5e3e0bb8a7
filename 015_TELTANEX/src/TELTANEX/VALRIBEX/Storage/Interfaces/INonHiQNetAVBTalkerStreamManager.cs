using System.Collections.Generic;
using System.Xml;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// Holds the talker streams of devices outside the HiQnet network and saves them with the venue.
    /// </summary>
    public interface INonHiQNetAVBTalkerStreamManager
    {
        List<INonHiQNetAVBTalkerStream> NonHiQNetTalkerStreams { get; set; }
        bool TryAddToTPSManager(INonHiQNetAVBTalkerStream talkerStream);
        void ToXml(XmlTextWriter w);
        void FromXml(XmlTextReader r);
        void RevertToDefault();
    }
}
