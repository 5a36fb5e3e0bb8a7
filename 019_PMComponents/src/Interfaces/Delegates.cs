/*
 * Delegate signatures for grouping selection changes and composite selection changes.
 */
namespace PMComponents.Interfaces
{
    public delegate void GroupingSelectionChangedEvent(bool isDelayEnabled);

    public delegate void SelectionChangedEvent(CompositeSelectionChangedEventArgs args);
}
