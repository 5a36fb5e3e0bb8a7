using System.Windows;
using Explorer.ViewModels;

namespace Explorer.Models
{
    /// <summary>
    /// The model of a tree root: the number of items counted under it.
    /// </summary>
    public class RootExplorerItemModel : IRootExplorerItemModel
    {
        public long ItemCount { get; set; }
    }

    /// <summary>
    /// Handed to the drop target with a dragged explorer item: called before and after the drop
    /// creates its object.
    /// </summary>
    public interface IDragDropCallback
    {
        void PreExecute(DragEventArgs e);

        void PostExecute(DragEventArgs e);
    }
}
