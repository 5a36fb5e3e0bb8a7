using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A venue item with a container type and a size, as the venue file stores it.
    /// </summary>
    public interface ISimpleVenueItem : IHaveKey<IVenueElementKey>, IHaveContainerType
    {
        Point LocationHint { get; set; }
        int ItemWidth { get; }
        int ItemHeight { get; }
        bool IsReadonly { get; }
    }
}
