using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// An item of an explorer tree: its place in the tree, its model, and its selection,
    /// expansion and filter state.
    /// </summary>
    public interface ITreeViewItem : IComparable, IDragSource
    {
        ITreeViewItem Parent { get; set; }
        IObservableCollection<ITreeViewItem> Children { get; }
        object Model { get; }
        string DisplayName { get; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool IsMatched { get; }
        /// <summary>
        /// Whether the item matches the current search.
        /// </summary>
        bool IsMatch { get; set; }
        bool NeedsFilter { get; set; }
        bool AreChildrenSorted { get; }
        /// <summary>
        /// Whether the item passes the given filter.
        /// </summary>
        bool IsFiltered(ExplorerFilter filter);
        void Expand();
        void ExpandAll(bool isExpand);
        /// <summary>
        /// Tells the view that every property may have changed, so it redraws the item.
        /// </summary>
        void Refresh();
        bool IsAlreadyExpanded { get; }
        void ApplyCriteria(string criteria, System.Collections.Generic.Stack<ITreeViewItem> ancestors, ExplorerFilter filter);
        void ApplyCriteriaOnObject(string criteria, System.Collections.Generic.Stack<ITreeViewItem> ancestors, ExplorerFilter filter, bool matched);
    }
}
