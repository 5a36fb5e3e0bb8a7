/*
 * Reports whether the surface collection has been updated.
 */
namespace Foundation.Interfaces
{
    public interface IActiveSurface
    {
        bool IsSurfaceCollectionUpdated { get; }
    }
}
