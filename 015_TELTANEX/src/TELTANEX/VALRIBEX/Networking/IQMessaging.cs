// Stands in for the HiQnet messaging engine. The devices on the network are not rebuilt: messages
// are addressed but not put on the wire, and since no device answers, no message is received.
using System;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// Sends and receives the HiQnet messages of this application, which sits at MyAddress.
    /// </summary>
    public class IQMessaging : IIQMessaging
    {
        public IQMessaging(IQNetAddress myAddress)
        {
            MyAddress = myAddress;
        }

        /// <summary>
        /// True while the application is online with its devices.
        /// </summary>
        public static bool OnlineMode { get; set; }

        public IQNetAddress MyAddress { get; private set; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// How many discovery queries and announcements go out when discovery restarts.
        /// </summary>
        public int DiscosQueriesToSend { get; set; }
        public int DiscoAnnouncesToSend { get; set; }

        public bool IsThrottlingSVs { get; set; }
        public bool IsGoingOnlineSubscribeAll { get; set; }

        public void Start(int meterSubscriptionRate)
        {
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Nothing is received, so no subscription value waits in the queues.
        /// </summary>
        public int PollSubscriptionQueues()
        {
            return 0;
        }

        public bool ProcessSubscriptionSVsIntoStorage()
        {
            return false;
        }

        public void StartNetworkTrace(IntPtr parentHWnd)
        {
        }

        public void SendSetAttributes(ATTRIB_DATA[] attributes, IQNetAddress dest)
        {
        }

        public void SendGetAttributes(ushort[] attributes, IQNetAddress dest)
        {
        }

        public void SendGetAttributesInfo(ATTRIB_DATA[] attributes, IQNetAddress dest)
        {
        }

        public void SendGoodbye(IQNetAddress dest)
        {
        }

        public void SendSvSubscribeAll(IQNetAddress dest, byte subscriptionType, ushort sensorRate, bool isSubscribing,
            IQNetAddress subscriber, IQNetAddress publisher, FLAGS flags)
        {
        }

        public void SendSvUnSubscribeAll(IQNetAddress dest, byte subscriptionType, IQNetAddress publisher,
            IQNetAddress subscriber, FLAGS flags)
        {
        }

#pragma warning disable 67 // raised by received messages
        public event ReceiveDiscoHandler ReceiveDisco;
        public event ReceiveDiscoHandler ReceiveDiscoInfo;
        public event ReceiveGetAttributesHandler ReceiveGetAttributes;
        public event ReceiveGetAttributesInfoHandler ReceiveGetAttributesInfo;
        public event ReceiveGetNetworkInfoHandler ReceiveGetNetworkInfo;
        public event ReceiveGetNetworkInfoRequestHandler ReceiveGetNetworkInfoRequest;
        public event ReceiveGoodbyeHandler ReceiveGoodbye;
        public event ReceiveHelloHandler ReceiveHelloQuery;
        public event ReceiveHelloHandler ReceiveHelloInfo;
        public event ReceiveHelloHandler ReceiveHelloError;
        public event ReceiveMultiObjectSvSetHandler ReceiveMultiObjectSvSet;
#pragma warning restore 67
    }
}
