using PMComponents;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// View model for one building canvas window.
    /// </summary>
    public interface IBuildingCanvasViewModel : IWindowViewModel, IHaveClipboardReadyItems
    {
        /// <summary>
        /// Call this after floors are added, removed or reordered so the canvas rebuilds.
        /// </summary>
        void NotifyOfFloorsChanged();
        double TotalViewPortHeight { get; set; }
        double TotalViewPortWidth { get; set; }
        /// <summary>
        /// Replaces the current selection with the given items and scrolls to them.
        /// </summary>
        void SelectOnlyAndBringIntoView(IEnumerable<ISelectable> select);
        event BuildingBringIntoViewArgs RequestBringIntoView;
        /// <summary>
        /// Runs a bring-into-view request that was queued earlier, when no view could act on it
        /// yet.
        /// </summary>
        void ExecuteQueuedRequestBringIntoView();
        /// <summary>
        /// Key Identifying this building and all VisibleComponent keys within it.
        /// </summary>
        IBuildingMultiKey BuildingCanvasKey { get; }
        /// <summary>
        /// Force deselection of all VisibleComponents in this building.
        /// </summary>
        void UnsafeForceUnselectAll();
    }
}
