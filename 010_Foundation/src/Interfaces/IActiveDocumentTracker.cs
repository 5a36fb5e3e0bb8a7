/*
 * Holds the window view model treated as the active document; callers may also replace it.
 */
namespace Foundation.Interfaces
{
    public interface IActiveDocumentTracker
    {
        IWindowViewModel ActiveDocument { get; set; }
    }
}
