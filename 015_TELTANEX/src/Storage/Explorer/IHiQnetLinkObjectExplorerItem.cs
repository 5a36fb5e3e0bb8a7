using System;
using Foundation.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of a link; each link shows twice (folder tree and venue tree), so ModelKey
    /// names the link.
    /// </summary>
    public interface IHiQnetLinkObjectExplorerItem : IVenueExplorerItem, IDontKeyOffMyModelExplorerItem, IDisposable
    {
    }
}
