/*
 * A surface object that can be selected, shown, moved, disposed, cut and copied. It has move and
 * delete flags and a scale.
 */
using PMComponents;
using System;
using Caliburn.Micro;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ISurfaceObject : ISelectable, IVisible, IMovable, IDisposable, INotifyPropertyChangedEx, ICanCutAndCopy
    {
        Point DoLocationChange(Point newLocation);
        bool CanMove { get; }
        bool CanDelete { get; }
        double SurfaceScale { get; set; }
    }
}
