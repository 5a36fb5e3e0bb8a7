/*
 * Carries a grouping selection change: the parent and selected models plus flags for EQ tuning and
 * array tapering validity.
 */
using PMComponents.ViewModels;
using System;

namespace PMComponents.Interfaces
{
    public class GroupingSelectionChangedEventArgs : EventArgs
    {
        public IGroupingItemModel ParentModel { get; set; }
        public IGroupingItemModel SelectedModel { get; set; }
        public bool IsValidEQTuningSelection { get; set; }
        public bool IsValidArrayTaperingSelection { get; set; }
    }
}
