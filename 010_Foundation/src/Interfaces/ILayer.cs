using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A level of the venue (the root, a building, a room) that the layer conductor shows one at a time.
    /// </summary>
    public interface ILayer : IScreen, IHaveKey<IVenueElementKey>, IKioskView
    {
        /// <summary>
        /// The venue items that stand on this layer.
        /// </summary>
        System.Collections.Generic.IEnumerable<IVenueItem> Items { get; }
    }
}
