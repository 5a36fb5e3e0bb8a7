/*
 * Venue item view model contract linking a Model and a VenueElement View, with a name, Rect
 * bounds, selection, movability and disposal state, plus alignment, location and XML serialization
 * interfaces.
 */
using System;
using System.Windows;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using PMComponents.Views;

namespace PMComponents.Interfaces
{
    public interface IViewModel : IAlignable<Point>, ILocation<Point>, IDisposable, ILinqXml, IStreamXml
    {
        string Name { get; set; }
        IVenueItem Model { get; set; }
        VenueElement View { get; set; }
        Rect Rectangle { get; }
        void RemoveViewModels();
        bool IsSelected { get; set; }
        void Select();
        void Unselect();
        bool IsDisposed { get; }
        bool CanMove { get; set; }
    }
}
