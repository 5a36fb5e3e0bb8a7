/*
 * Selector contract raising SelectionChanged and exposing parent and selected Composite values.
 */
using Utilities;

namespace PMComponents.Interfaces
{
    public interface ICompositableSelector
    {
        event SelectionChangedEvent SelectionChanged;
        Composite ParentComposite { get; }
        Composite SelectedComposite { get; }
    }
}
