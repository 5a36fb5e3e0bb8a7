
/*
 * Tree view item whose sort priority and child sorting can be set.
 */
namespace Foundation.Interfaces
{
    public interface IFunctionStateVariableExplorerItem : ITreeViewItem
    {
        void SetSortPriority(int priority);
        void SetAreChildrenSorted(bool enableSort);
    }
}
