/*
 * Exposes a settable WPF Point as an object's location.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IMovable
    {
        Point Location { get; set; }
    }
}
