using System.Windows;
using Foundation;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// The route-audio helper of a device view model, bound to the venue device that a drag which
    /// routes audio ends on. This program binds it to no device (a device view model binds it only
    /// outside the performance manager) and has no route-audio drag source, so each drag is left as
    /// it is, to the surface; the shell's clean-up returns the helper to that unbound state.
    /// </summary>
    public class RouteAudioDeviceHelper : IRouteAudioDeviceHelper, IHaveDefaultState
    {
        public IVenueDevice VenueDevice { get; set; }

        public void HandleRouteAudioDeviceDragEnter(DragEventArgs e)
        {
        }

        public void HandleRouteAudioDeviceDragOver(DragEventArgs e)
        {
        }

        public void HandleRouteAudioDeviceDragLeave(DragEventArgs e)
        {
        }

        public void HandleRouteAudioDeviceDragDrop(DragEventArgs e)
        {
        }

        public void RevertToDefault()
        {
            VenueDevice = null;
        }
    }
}
