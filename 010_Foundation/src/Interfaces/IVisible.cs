/*
 * Exposes one read-write flag that tells whether the implementer is visible.
 */
namespace Foundation.Interfaces
{
    public interface IVisible
    {
        bool IsVisible { get; set; }
    }
}
