using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// A proxy connection: the proxy's "address:port" and whether it is used.
    /// </summary>
    public class ProxyInfo : IProxyInfo
    {
        public ProxyInfo(string ipAddressWithPort, bool isActive)
        {
            IPAddressWithPort = ipAddressWithPort;
            IsActive = isActive;
        }

        public string IPAddressWithPort { get; set; }
        public bool IsActive { get; set; }

        public override string ToString()
        {
            return IPAddressWithPort;
        }
    }
}
