// Stands in for the HiQnet messaging engine. The devices on the network are stand-ins
// (stubs/HiQnetDevices): while networking runs, a message to one of them is handed to it and it
// answers at once; no message goes on a wire, and nothing else is received.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using HiQnetDevices;
using Utilities;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// Sends and receives the HiQnet messages of this application, which sits at MyAddress.
    /// </summary>
    public class IQMessaging : IIQMessaging
    {
        private readonly Func<ushort, HiQnetDevice> _findDevice;

        /// <summary>
        /// findDevice gives the device on the network at a node address, as discovery knows it
        /// (null while networking is off).
        /// </summary>
        public IQMessaging(IQNetAddress myAddress, Func<ushort, HiQnetDevice> findDevice)
        {
            MyAddress = myAddress;
            _findDevice = findDevice;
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
        /// The devices send no subscription values, so none waits in the queues.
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

        /// <summary>
        /// The device at the destination keeps the values under the destination's virtual device
        /// and object.
        /// </summary>
        public void SendSetAttributes(ATTRIB_DATA[] attributes, IQNetAddress dest)
        {
            var device = Device(dest);
            if (device == null)
            {
                return;
            }
            foreach (var attribute in attributes)
            {
                device.SetValue(dest.vd, dest.Obj, attribute.ID, new ATTRIB_DATA { ID = attribute.ID, Type = attribute.Type, Val = attribute.Val });
            }
        }

        public void SendGetAttributes(ushort[] attributes, IQNetAddress dest)
        {
            Answer(attributes, dest);
        }

        public void SendGetAttributesInfo(ATTRIB_DATA[] attributes, IQNetAddress dest)
        {
            Answer(attributes.Select(a => a.ID), dest);
        }

        /// <summary>
        /// The device at the destination answers (ReceiveGetAttributesInfo, from the destination)
        /// with the values it keeps of the ids asked for; ids it keeps no value of are left out.
        /// </summary>
        private void Answer(IEnumerable<ushort> ids, IQNetAddress dest)
        {
            var device = Device(dest);
            var received = ReceiveGetAttributesInfo;
            if (device == null || received == null)
            {
                return;
            }
            var values = new List<ATTRIB_DATA>();
            foreach (ushort id in ids)
            {
                object value;
                if (device.TryGetValue(dest.vd, dest.Obj, id, out value))
                {
                    values.Add((ATTRIB_DATA)value);
                }
            }
            received(values.ToArray(), MyAddress, dest, 0);
        }

        private HiQnetDevice Device(IQNetAddress dest)
        {
            return dest == null ? null : _findDevice(dest.node);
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

        public event ReceiveGetAttributesInfoHandler ReceiveGetAttributesInfo;
#pragma warning disable 67 // raised by messages that devices send unasked
        public event ReceiveDiscoHandler ReceiveDisco;
        public event ReceiveDiscoHandler ReceiveDiscoInfo;
        public event ReceiveGetAttributesHandler ReceiveGetAttributes;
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
