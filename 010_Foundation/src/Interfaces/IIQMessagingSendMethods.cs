/*
 * Declares send calls for attribute get and set messages, goodbye, and subscribe-all and
 * unsubscribe-all messages, each sent to a destination address; every call returns void.
 */
using TELTANEX.VALRIBEX.Networking;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IIQMessagingSendMethods
    {
        void SendSetAttributes(ATTRIB_DATA[] attributes, IQNetAddress dest);

        void SendGetAttributes(ushort[] attributes, IQNetAddress dest);

        void SendGetAttributesInfo(ATTRIB_DATA[] attributes, IQNetAddress dest);

        void SendGoodbye(IQNetAddress dest);

        /// <summary>
        /// The subscriber and publisher arguments come in opposite orders in the subscribe and
        /// unsubscribe calls, so match them by name.
        /// </summary>
        void SendSvSubscribeAll(IQNetAddress dest, byte subscriptionType, ushort sensorRate, bool isSubscribing,
            IQNetAddress subscriber, IQNetAddress publisher, FLAGS flags);

        void SendSvUnSubscribeAll(IQNetAddress dest, byte subscriptionType, IQNetAddress publisher,
            IQNetAddress subscriber, FLAGS flags);
    }
}
