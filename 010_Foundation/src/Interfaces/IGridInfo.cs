/*
 * Snap grid settings: an enabled flag, a cell size, and a read-only offset alongside a method that
 * receives the surface's offset vector.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IGridInfo
    {
        bool Enabled { get; set; }
        int GridSize { get; set; }
        Point GridOffset{ get; }
        void ProvideWithSurfaceOffset(Vector offset);
    }
}
