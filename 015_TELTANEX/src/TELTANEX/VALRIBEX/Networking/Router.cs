using System.Collections;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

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
    /// The TCP/IP information of an adapter: address, Ethernet address and whether DHCP gives the
    /// address.
    /// </summary>
    public class TCPIPNetworkInfo
    {
        public IPAddress IPAddr { get; set; }
        public byte[] MacAddr { get; set; }
        public bool UseDHCP { get; set; }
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
