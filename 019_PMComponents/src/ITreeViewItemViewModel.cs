using System.Collections.ObjectModel;
using System.ComponentModel;
using PMComponents.ViewModels;

/// <summary>
/// A tree item with child items, expansion state and selection state.
/// </summary>
internal interface ITreeViewItemViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Child items of this node, held as concrete view models so the tree can bind to them and
    /// observe additions and removals.
    /// </summary>
    ObservableCollection<TreeViewItemViewModel> Children { get; }

    /// <summary>
    /// True while the children hold only a placeholder, which keeps an expander showing before the
    /// real items are loaded.
    /// </summary>
    bool HasDummyChild { get; }

    bool IsExpanded { get; set; }

    bool IsSelected { get; set; }

    ITreeViewItemViewModel Parent { get; }
}
