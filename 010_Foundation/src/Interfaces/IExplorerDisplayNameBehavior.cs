/*
 * Gets and sets the name that an explorer tree item displays.
 */
namespace Foundation.Interfaces
{
    public interface IExplorerDisplayNameBehavior
    {
        string GetDisplayName(ITreeViewItem item);
        void SetDisplayName(ITreeViewItem item, string name);
    }
}
