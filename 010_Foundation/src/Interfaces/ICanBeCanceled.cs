/*
 * Something that can be cancelled and reports the outcome as a bool.
 */
namespace Foundation.Interfaces
{
    public interface ICanBeCanceled
    {
        bool Cancel();
    }
}
