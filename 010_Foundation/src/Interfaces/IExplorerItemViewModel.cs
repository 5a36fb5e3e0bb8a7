/*
 * Joins ITreeViewItem with an IUniqueDesignation keyed by T1, adding no members.
 */
namespace Foundation.Interfaces
{
    public interface IExplorerItemViewModel<T1, T2> : ITreeViewItem, IUniqueDesignation<T1>
    {
    }
}
