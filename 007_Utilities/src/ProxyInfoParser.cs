using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Reads and writes proxy and route addresses in their stored form, "a.b.c.d" or
    /// "a.b.c.d:port"; an address without a port is on the HiQnet port.
    /// </summary>
    public class ProxyInfoParser : IProxyInfoParser
    {
        private const int HIQNET_PORT = 3804;
        private readonly List<IPEndPoint> _proxies = new List<IPEndPoint>();

        /// <summary>
        /// Keeps the entries that are addresses, each once, and returns how many it kept. msg
        /// names every entry left out (one a line), and is empty when none was.
        /// </summary>
        public int ParseProxyInfo(List<string> proxyInfo, out string msg)
        {
            _proxies.Clear();
            var errors = new StringBuilder();
            foreach (string entry in proxyInfo)
            {
                IPEndPoint endPoint = Parse(entry);
                if (endPoint == null)
                {
                    errors.AppendLine(entry + " is not a valid address.");
                }
                else if (_proxies.Contains(endPoint))
                {
                    errors.AppendLine(entry + " is listed more than once.");
                }
                else
                {
                    _proxies.Add(endPoint);
                }
            }
            msg = errors.ToString().TrimEnd();
            return _proxies.Count;
        }

        /// <summary>
        /// The entries kept by the last ParseProxyInfo, as "a.b.c.d:port".
        /// </summary>
        public List<string> GenerateProxyInfo()
        {
            return _proxies.Select(p => p.ToString()).ToList();
        }

        private static IPEndPoint Parse(string entry)
        {
            string[] parts = (entry ?? string.Empty).Trim().Split(':');
            IPAddress address;
            ushort port = HIQNET_PORT;
            if (parts.Length > 2 || parts[0].Split('.').Length != 4 || !IPAddress.TryParse(parts[0], out address)
                || (parts.Length == 2 && (!ushort.TryParse(parts[1], out port) || port == 0)))
            {
                return null;
            }
            return new IPEndPoint(address, port);
        }
    }
}
