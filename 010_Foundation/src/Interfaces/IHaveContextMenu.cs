using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A surface item with a context menu of its own; a container's children show it while they are
    /// not selected themselves.
    /// </summary>
    public interface IHaveContextMenu
    {
        ReadOnlyObservableCollection<IMenuItemViewModel> ContextMenuItems { get; }
    }
}
