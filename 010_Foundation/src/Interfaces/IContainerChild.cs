namespace Foundation.Interfaces
{
    /// <summary>
    /// An item that can sit inside a container with child selection.
    /// </summary>
    public interface IContainerChild
    {
        ISupportChildSelection Parent { get; set; }
        bool IsInContainer { get; }
        double SurfaceScale { get; set; } // get's set by the parent and indicates how much to scale you by to size to whatever surface you are being displayed on.
    }
}
