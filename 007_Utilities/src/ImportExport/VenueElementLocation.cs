using System;
using System.Windows;
using Foundation.Interfaces;

namespace Utilities.ImportExport
{
    /// <summary>
    /// Places imported venue elements on the surface.
    /// </summary>
    public static class VenueElementLocation
    {
        /// <summary>
        /// Moves the element into the part of the surface shown, by as little as needed; an element
        /// larger than that part keeps it at its top left. With no surface shown nothing moves.
        /// </summary>
        public static void RepositionVenueObject(ISurface surface, IVenueObject venueObject)
        {
            Rect view = surface.ViewPort;
            if (view.Width <= 0 || view.Height <= 0)
            {
                return;
            }
            Rect bounds = venueObject.RectangleBounds;
            double x = Math.Max(view.Left, Math.Min(bounds.Left, view.Right - bounds.Width));
            double y = Math.Max(view.Top, Math.Min(bounds.Top, view.Bottom - bounds.Height));
            if (x != bounds.Left || y != bounds.Top)
            {
                venueObject.DoLocationChange(new Point(x, y));
            }
        }
    }
}
