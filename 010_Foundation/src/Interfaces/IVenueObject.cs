using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A venue element as shown on the surface: the surface object of the venue item with the
    /// same key.
    /// </summary>
    public interface IVenueObject : ISurfaceObject, IHaveKey<IVenueElementKey>, IHaveContainerType
    {
        string Name { get; }
        Rect RectangleBounds { get; }
        IVenueDisplayOptions DisplayOptions { get; }
        /// <summary>
        /// Builds the context menu again, e.g. after the object moved to another parent.
        /// </summary>
        void ResetContextMenu();
    }
}
