using Foundation.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// An explorer item that link items sit under: a link folder, or a virtual device that hosts
    /// links.
    /// </summary>
    public interface ILinkContainerExplorerItem : IVenueExplorerItem
    {
    }
}
