/*
 * Grouping selection contract: SelectionChanged carries a delay-enabled flag, alongside parent and
 * selected models, the selected view model, and EQ tuning and array tapering validity.
 */
using PMComponents.ViewModels;

namespace PMComponents.Interfaces
{
    public interface IGroupingSelector
    {
        event GroupingSelectionChangedEvent SelectionChanged;
        IGroupingItemModel ParentModel { get; }
        IGroupingItemModel SelectedModel { get; }
        GroupingItemViewModel SelectedVM { get; }
        bool IsValidEQTuningSelection { get; }
        bool IsValidArrayTaperingSelection { get; }
    }
}
