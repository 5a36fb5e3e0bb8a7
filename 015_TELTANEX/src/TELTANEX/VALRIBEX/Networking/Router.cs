using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// The HiQnet message router's view of this machine's network adapters.
    /// </summary>
    public static class Router
    {
        /// <summary>
        /// One entry per IPv4 address of each adapter that is up, loopback left out. Each entry's
        /// NetInfo is a TCPIPNetworkInfo.
        /// </summary>
        public static ArrayList GetNetworkInterfaceData()
        {
            ArrayList data = new ArrayList();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                IPInterfaceProperties properties = nic.GetIPProperties();
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    data.Add(new NetworkInfoInterfaceData
                    {
                        Name = nic.Name,
                        Description = nic.Description,
                        NetInfo = new TCPIPNetworkInfo
                        {
                            IPAddr = address.Address,
                            MacAddr = nic.GetPhysicalAddress().GetAddressBytes(),
                            UseDHCP = IsDhcpEnabled(properties)
                        }
                    });
                }
            }
            return data;
        }

        /// <summary>
        /// Platforms that cannot tell report the adapter as static.
        /// </summary>
        private static bool IsDhcpEnabled(IPInterfaceProperties properties)
        {
            try
            {
                IPv4InterfaceProperties ipv4 = properties.GetIPv4Properties();
                return ipv4 != null && ipv4.IsDhcpEnabled;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A network adapter of this machine: its name, description and network information.
    /// </summary>
    public class NetworkInfoInterfaceData
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public object NetInfo { get; set; }
    }

    /// <summary>
    /// The TCP/IP information of an adapter or of a device on the network: address, Ethernet
    /// address and whether DHCP gives the address. No message goes on a wire (the devices are
    /// stand-ins), so the record is never written to or read from bytes.
    /// </summary>
    public class TCPIPNetworkInfo : ITCPNetInfo
    {
        public IPAddress IPAddr { get; set; }
        public byte[] MacAddr { get; set; }
        public bool UseDHCP { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPAddress Gateway { get; set; }

        public IPAddress IpAddress
        {
            get { return IPAddr; }
        }

        public ushort netType
        {
            get { return 1; }
        }

        public ushort SizeOf()
        {
            throw new NotSupportedException("No message goes on a wire.");
        }

        public void Twiddle()
        {
            throw new NotSupportedException("No message goes on a wire.");
        }

        public void FromByteArray(byte[] array, ref int c)
        {
            throw new NotSupportedException("No message goes on a wire.");
        }

        public byte[] ToByteArray()
        {
            throw new NotSupportedException("No message goes on a wire.");
        }

        public void ToByteArray(byte[] array, ref int c)
        {
            throw new NotSupportedException("No message goes on a wire.");
        }
    }

    /// <summary>
    /// The HiQnet TCP transport.
    /// </summary>
    public static class IQTCP
    {
        /// <summary>
        /// The IPv4 addresses of this machine's adapters that are up, loopback left out.
        /// </summary>
        public static IPAddress[] ActiveIPAddresses
        {
            get
            {
                return Router.GetNetworkInterfaceData().Cast<NetworkInfoInterfaceData>()
                    .Select(d => ((TCPIPNetworkInfo)d.NetInfo).IPAddr).Distinct().ToArray();
            }
        }
    }
}
