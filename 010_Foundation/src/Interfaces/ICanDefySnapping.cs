/*
 * Exposes a settable SnapToGrid flag.
 */
namespace Foundation.Interfaces
{
    public interface ICanDefySnapping
    {
        bool SnapToGrid { get; set; }
    }
}
