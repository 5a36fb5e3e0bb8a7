/*
 * View model that holds a settable brick.
 */
namespace Foundation.Interfaces
{
    public interface ICellBlockViewModel
    {
        IBrick Brick { get; set; }
    }
}
