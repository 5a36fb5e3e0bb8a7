/*
 * Settable scale and minimum zoom, a read-only maximum, and two fit-to-content commands.
 */
namespace Foundation.Interfaces
{
    public interface IZoomSupport
    {
        double Scale { get; set; }
        double MinimumZoom { get; set; }
        bool HasVisibleItems { get; }
        double MaximumZoom { get; }

        void ZoomToFit();

        void MinimalZoomOutToFit();
    }
}
