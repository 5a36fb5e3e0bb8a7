/*
 * Exposes a WPF Rect giving the implementer's extended bounding rectangle.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IHaveExtendedRectangleBounds
    {
        Rect ExtendedRectangleBounds { get; }
    }
}
