/*
 * A messaging endpoint that starts with a meter subscription rate and can be stopped. It exposes
 * its own IQNet address along with throttling and subscribe-all flags, polls subscription queues,
 * and moves subscribed variables into storage. Incoming disco, attribute, network info, goodbye,
 * hello and multi-object set messages arrive as events, and sending comes from
 * IIQMessagingSendMethods.
 */
namespace Foundation.Interfaces
{
    public interface IIQMessaging : IIQMessagingSendMethods
    {
        void Start(int meterSubscriptionRate);

        void Stop();

        Utilities.IQNetAddress MyAddress { get; }

        bool IsThrottlingSVs { get; set; }

        bool IsGoingOnlineSubscribeAll { get; set; }

        int PollSubscriptionQueues();

        bool ProcessSubscriptionSVsIntoStorage();

        //Events
        event ReceiveDiscoHandler ReceiveDisco;

        event ReceiveDiscoHandler ReceiveDiscoInfo;

        event ReceiveGetAttributesHandler ReceiveGetAttributes;

        event ReceiveGetAttributesInfoHandler ReceiveGetAttributesInfo;

        event ReceiveGetNetworkInfoHandler ReceiveGetNetworkInfo;

        event ReceiveGetNetworkInfoRequestHandler ReceiveGetNetworkInfoRequest;

        event ReceiveGoodbyeHandler ReceiveGoodbye;

        event ReceiveHelloHandler ReceiveHelloQuery;

        event ReceiveHelloHandler ReceiveHelloInfo;

        event ReceiveHelloHandler ReceiveHelloError;

        event ReceiveMultiObjectSvSetHandler ReceiveMultiObjectSvSet;
    }
}
