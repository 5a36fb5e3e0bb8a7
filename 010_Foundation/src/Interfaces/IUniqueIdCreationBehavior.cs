/*
 * Makes a unique id of type T for a given tree item.
 */
namespace Foundation.Interfaces
{
    public interface IUniqueIdCreationBehavior<T>
    {
        T CreateUniqueId(ITreeViewItem item);
    }
}
