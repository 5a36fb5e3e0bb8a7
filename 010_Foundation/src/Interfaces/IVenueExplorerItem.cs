/*
 * Explorer tree item whose unique ID is a venue element key.
 */
namespace Foundation.Interfaces
{
    public interface IVenueExplorerItem : ITreeViewItem, IUniqueDesignation<IVenueElementKey>
    {
    }
}
