/*
 * Settable selection flag for an item held in a container.
 */
namespace Foundation.Interfaces
{
    public interface IHaveContainerSelection
    {
        bool IsSelected { get; set; }
    }
}
