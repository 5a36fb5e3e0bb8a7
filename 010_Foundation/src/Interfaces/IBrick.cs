/*
 * A brick with a height, a selection state, and an Expanded flag alongside CanExpand.
 */
namespace Foundation.Interfaces
{
    public interface IBrick
    {
        int Height { get; }
        bool IsSelected { get; set; }
        bool CanExpand { get; }
        bool Expanded { get; set; }
    }
}
