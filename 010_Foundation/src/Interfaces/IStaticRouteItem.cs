/*
 * A static route entry with an endpoint, an IP string and an active flag.
 */
using System.Net;

namespace Foundation.Interfaces
{
    public interface IStaticRouteItem
    {
        IPEndPoint EP { get; }
        string IP { get; set; }
        bool IsActive { get; set; }
    }
}
