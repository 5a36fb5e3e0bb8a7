using System;
using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// An element of the venue (device, container, simple object), found by its key, placed in
    /// its parent at LocationHint.
    /// </summary>
    public interface IVenueItem : ISimpleVenueItem, INameable, IDisposable, IVisible
    {
        IVenueItem Parent { get; }
        string Path { get; }
        string FolderPath { get; }
        int ZIndex { get; set; }
    }
}
