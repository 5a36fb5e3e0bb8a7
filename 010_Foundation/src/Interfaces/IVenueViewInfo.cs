namespace Foundation.Interfaces
{
    /// <summary>
    /// Size of a venue view's canvas and its scroll position.
    /// </summary>
    public interface IVenueViewInfo
    {
        double CanvasHeight { get; }
        double CanvasWidth { get; }
        double ScrollX { get; }
        double ScrollY { get; }
    }
}
