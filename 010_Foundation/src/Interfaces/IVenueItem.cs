using System;
using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// An element of the venue (device, container, simple object), found by its key, placed in
    /// its parent at LocationHint.
    /// </summary>
    public interface IVenueItem : IHaveKey<IVenueElementKey>, INameable, IDisposable
    {
        IVenueItem Parent { get; }
        Point LocationHint { get; set; }
        string Path { get; }
        string FolderPath { get; }
    }
}
