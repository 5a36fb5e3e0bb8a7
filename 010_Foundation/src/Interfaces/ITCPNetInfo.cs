/*
 * TCP network info: MAC address bytes, IP address, subnet mask, gateway, and whether DHCP is used.
 */
namespace Foundation.Interfaces
{
    public interface ITCPNetInfo : INetInfo
    {
        byte[] MacAddr { get; }

        System.Net.IPAddress IpAddress { get; }
        System.Net.IPAddress SubnetMask { get; }
        System.Net.IPAddress Gateway { get; }
        bool UseDHCP { get; }
    }
}
