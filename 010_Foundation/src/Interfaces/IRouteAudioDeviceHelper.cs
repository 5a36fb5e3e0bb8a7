namespace Foundation.Interfaces
{
    public interface IRouteAudioDeviceHelper
    {
        /// <summary>
        /// The device that audio is routed to or from.
        /// </summary>
        IVenueDevice VenueDevice { get; set; }

        void HandleRouteAudioDeviceDragEnter(System.Windows.DragEventArgs e);
        void HandleRouteAudioDeviceDragOver(System.Windows.DragEventArgs e);
        void HandleRouteAudioDeviceDragLeave(System.Windows.DragEventArgs e);
        void HandleRouteAudioDeviceDragDrop(System.Windows.DragEventArgs e);
    }
}
