// Stands in for the HiQnet discovery engine. The devices on the network are stand-ins
// (stubs/HiQnetDevices), listed in the device file that the DeviceFile setting names: starting
// discovery brings them online and stopping it takes them offline. Without the setting no device
// is found.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Foundation;
using Foundation.Interfaces;
using HiQnetDevices;
using Utilities;

namespace TELTANEX.VALRIBEX.Networking
{
    public delegate void AdminPassordChangedHandler(ushort nodeAddress, byte[] adminPassword);

    /// <summary>
    /// Finds the devices on the network and keeps the list of those online; owns the messaging
    /// the application talks to them through.
    /// </summary>
    public class DiscoveryManager : IDiscoveryManager
    {
        /// <summary>
        /// Circuit displays draw their meters into one shared meter map rather than one meter
        /// control per bandpass.
        /// </summary>
        public const bool TestDriverUseMeterMap = true;

        /// <summary>
        /// The setting (in the program's settings key) that names the device file.
        /// </summary>
        public const string DEVICE_FILE_SETTING = "DeviceFile";

        public delegate void ProxyConnectionResultHandler(bool success, string proxyName, NetworkException failureReason);
        public delegate void NodeAddressConflictHandler(ushort nodeAddress);

        /// <summary>
        /// A network start-up problem: what failed, and the text to log and show.
        /// </summary>
        public class NetworkErrorInfo
        {
            public string StatusString { get; set; }
            public string AdditionalInfo { get; set; }
            public Exception Exception { get; set; }
        }

        /// <summary>
        /// Collects the problems met while networking starts.
        /// </summary>
        public class NetworkErrorInfoListWrapper
        {
            public NetworkErrorInfoListWrapper()
            {
                NetworkErrorInfoList = new List<NetworkErrorInfo>();
            }

            public List<NetworkErrorInfo> NetworkErrorInfoList { get; private set; }
        }

        private readonly INetworkPreferences _networkPrefs;
        private readonly IQueryDeviceInfo _queryDeviceInfo;
        private readonly List<OnlineNode> _onlineNodes = new List<OnlineNode>();
        private readonly List<HiQnetDevice> _devices = new List<HiQnetDevice>();
        private bool _devicesRead;

        public DiscoveryManager(INetworkPreferences networkPrefs, IQueryDeviceInfo queryDeviceInfo)
        {
            _networkPrefs = networkPrefs;
            _queryDeviceInfo = queryDeviceInfo;
        }

        public IQMessaging Messaging { get; private set; }

        public IIQMessaging NetMessaging
        {
            get { return Messaging; }
        }

        public bool NetworkingStarted { get; private set; }

        public IEnumerable<IDetectedNode> OnlineNodeList
        {
            get { return _onlineNodes.ToList(); }
        }

        public event NodeOnlineOfflineHandler NodeOnline;
        public event NodeOnlineOfflineHandler NodeOffline;
        public event OnlineNodeAddressChangedHandler AddressChanged;
        public event DeviceStateChangedHandler DeviceStateChanged;
        public event Foundation.Interfaces.NameChangedHandler NameChanged;
        public event CustomAttributeReceivedHandler CustomAttributeReceived;
#pragma warning disable 67 // raised by answers of devices and proxies
        public event NodeAddressConflictHandler NodeAddressConflict;
        public event AdminPassordChangedHandler AdminPasswordChanged;
        public event ProxyConnectionResultHandler ProxyConnectionResult;
#pragma warning restore 67

        /// <summary>
        /// Creates the messaging at this application's address without starting discovery.
        /// </summary>
        public bool CreateJustMessagingAndRouter(ISynchronizeInvoke synchronizer)
        {
            if (Messaging == null)
            {
                Messaging = new IQMessaging(new IQNetAddress(_networkPrefs.AppIQNetAddrInfo), FindDevice);
                Messaging.ReceiveGetAttributesInfo += ReceivedCustomAttributes;
            }
            return true;
        }

        public void InitializeRouterAndMessaging(ISynchronizeInvoke synchronizer)
        {
            CreateJustMessagingAndRouter(synchronizer);
        }

        public void CleanupRouterAndMessaging()
        {
            if (Messaging != null)
            {
                Messaging.Stop();
                Messaging = null;
            }
        }

        /// <summary>
        /// Starts the messaging and discovery, which finds the devices on the network; problems are
        /// added to the list, and false is returned when there were any.
        /// </summary>
        public bool Startup(NetworkErrorInfoListWrapper errorList)
        {
            if (Messaging == null)
            {
                errorList.NetworkErrorInfoList.Add(new NetworkErrorInfo
                {
                    StatusString = "Network Error",
                    AdditionalInfo = "The messaging was not created before networking started."
                });
                return false;
            }
            Messaging.Start(0);
            NetworkingStarted = true;
            foreach (var device in ReadDevices(errorList))
            {
                BringOnline(device);
            }
            return errorList.NetworkErrorInfoList.Count == 0;
        }

        /// <summary>
        /// The devices on the network: those of the device file that the DeviceFile setting names,
        /// read once. A file that cannot be read is reported and gives none.
        /// </summary>
        private List<HiQnetDevice> ReadDevices(NetworkErrorInfoListWrapper errorList)
        {
            lock (_devices)
            {
                string path = RegistryAccess.GetStringRegistryValue(DEVICE_FILE_SETTING, null);
                if (!_devicesRead && !string.IsNullOrEmpty(path))
                {
                    _devicesRead = true;
                    try
                    {
                        foreach (var device in HiQnetDevice.ReadDeviceFile(path))
                        {
                            // A device of the file holds no configuration: its configuration marker is empty.
                            var marker = (ushort)Explorer.BLU_CUSTOM_ATTRIBUTES.CONFIGURATION_MARKER;
                            device.SetValue(0, 0, marker, new ATTRIB_DATA { ID = marker, Type = eSvValueTypes.Block, Val = new byte[0] });
                            _devices.Add(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        errorList.NetworkErrorInfoList.Add(new NetworkErrorInfo { StatusString = "Device File", AdditionalInfo = ex.Message, Exception = ex });
                    }
                }
                return _devices.ToList();
            }
        }

        private void BringOnline(HiQnetDevice device)
        {
            uint serial = device.SerialNumber;
            var serialNumber = new GUID_BLOCK_TYPE(new[] { (byte)(serial >> 24), (byte)(serial >> 16), (byte)(serial >> 8), (byte)serial });
            var node = new OnlineNode(device.Address, serialNumber, new TCPIPNetworkInfo { IPAddr = device.IPAddress, MacAddr = device.MacAddress })
            {
                ClassName = device.ClassName,
                Name = device.Name,
                SerialNumber = serialNumber,
                DeviceState = (enDeviceState)device.State,
                VenueData = new VenueData(),
                Key = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey)
            };
            _onlineNodes.Add(node);
            var online = NodeOnline;
            if (online != null) online(node);
        }

        /// <summary>
        /// Stops discovery and the messaging; every online device goes offline.
        /// </summary>
        public bool Shutdown()
        {
            foreach (var node in _onlineNodes.ToList())
            {
                _onlineNodes.Remove(node);
                var offline = NodeOffline;
                if (offline != null) offline(node);
            }
            CleanupRouterAndMessaging();
            NetworkingStarted = false;
            return true;
        }

        public IDetectedNode GetOnlineNode(ushort nodeAddress)
        {
            return FindOnlineNode(nodeAddress);
        }

        /// <summary>
        /// The IP address of an online device, or null when it is offline or not on IP.
        /// </summary>
        public IPAddress GetIPAddress(ushort nodeAddress)
        {
            var node = FindOnlineNode(nodeAddress);
            var netInfo = node == null ? null : node.NetInfo as ITCPNetInfo;
            return netInfo == null ? null : netInfo.IpAddress;
        }

        public void SubscribeToDevice(IDetectedNode node, bool subscribe)
        {
            if (Messaging == null || node == null) return;
            var device = new IQNetAddress(node.NodeAddress);
            if (subscribe)
                Messaging.SendSvSubscribeAll(device, 1, 0, true, device, Messaging.MyAddress, FLAGS.IQMSGFLAG_GUARANTEED);
            else
                Messaging.SendSvUnSubscribeAll(device, 1, device, Messaging.MyAddress, FLAGS.IQMSGFLAG_GUARANTEED);
        }

        public void LocateDevice(ushort nodeAddress, bool locate, bool checkAutoLocate)
        {
        }

        public void ChangeDeviceState(ushort nodeAddress, enDeviceState state)
        {
            var node = FindOnlineNode(nodeAddress);
            if (node == null) return;
            node.DeviceState = state;
            ForDevice(nodeAddress, device => device.State = (int)state);
            var changed = DeviceStateChanged;
            if (changed != null) changed(nodeAddress, state);
        }

        public void ReaddressDevice(ushort addressOld, ushort addressNew)
        {
            var node = FindOnlineNode(addressOld);
            if (node == null) return;
            ForDevice(addressOld, device => device.Address = addressNew);
            node.NodeAddress = addressNew;
            var changed = AddressChanged;
            if (changed != null) changed(addressOld, addressNew);
        }

        public void ChangeName(ushort nodeAddress, string name)
        {
            var node = FindOnlineNode(nodeAddress);
            if (node == null) return;
            node.Name = name;
            ForDevice(nodeAddress, device => device.Name = name);
            if (Messaging != null)
            {
                Messaging.SendSetAttributes(new[] { new ATTRIB_DATA(eNmAttributes.IQV22NODE_NAME, eSvValueTypes.ASCIIZSTRING, name) },
                    new IQNetAddress(nodeAddress));
            }
            var changed = NameChanged;
            if (changed != null) changed(nodeAddress, name);
        }

        /// <summary>
        /// Clears the venue data the device holds; false when the device is not online.
        /// </summary>
        public bool ResetVenueData(ushort nodeAddress)
        {
            var node = FindOnlineNode(nodeAddress);
            if (node == null) return false;
            node.VenueData = null;
            return true;
        }

        /// <summary>
        /// Whether a stored adapter entry (IP address, MAC address, … as tab-separated fields) still
        /// names an address of this machine. When it does not but an adapter with the entry's MAC
        /// address is there under another address, that adapter's current entry is added to
        /// resetList.
        /// </summary>
        public static bool IsGoodIPAddress(string[] fields, List<NICItem> resetList)
        {
            IPAddress address;
            if (fields.Length > 0 && IPAddress.TryParse(fields[0], out address) && IQTCP.ActiveIPAddresses.Contains(address))
            {
                return true;
            }
            if (fields.Length > 1 && resetList != null)
            {
                foreach (NetworkInfoInterfaceData data in Router.GetNetworkInterfaceData())
                {
                    var netInfo = (TCPIPNetworkInfo)data.NetInfo;
                    if (MacAddress.ToString(netInfo.MacAddr) == fields[1])
                    {
                        resetList.Add(new NICItem
                        {
                            IPAddr = netInfo.IPAddr.ToString(),
                            MACAddr = fields[1],
                            IsDHCP = netInfo.UseDHCP ? "DHCP" : "Static",
                            Name = data.Name,
                            Description = data.Description
                        });
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// What an online device answers about itself (at its node address, not one of its virtual
        /// devices or objects) are its custom attributes.
        /// </summary>
        private void ReceivedCustomAttributes(ATTRIB_DATA[] attributes, IQNetAddress dest, IQNetAddress src, ushort flags)
        {
            var node = src.vd == 0 && src.Obj == 0 ? FindOnlineNode(src.node) : null;
            var received = CustomAttributeReceived;
            if (node == null || received == null) return;
            foreach (var attribute in attributes)
            {
                received(node.NodeAddress, node.ClassName, node.ClassID, attribute.ID, (byte)attribute.Type, attribute.Val);
            }
        }

        private OnlineNode FindOnlineNode(ushort nodeAddress)
        {
            return _onlineNodes.FirstOrDefault(n => n.NodeAddress == nodeAddress);
        }

        /// <summary>
        /// The device on the network at the address while networking runs; null otherwise, or when
        /// none is there. Every messaging of this discovery reaches the devices through it.
        /// </summary>
        private HiQnetDevice FindDevice(ushort nodeAddress)
        {
            lock (_devices)
            {
                return NetworkingStarted ? _devices.FirstOrDefault(d => d.Address == nodeAddress) : null;
            }
        }

        /// <summary>
        /// The device at the address keeps the change made to it.
        /// </summary>
        private void ForDevice(ushort nodeAddress, Action<HiQnetDevice> change)
        {
            var device = FindDevice(nodeAddress);
            if (device != null) change(device);
        }
    }
}
