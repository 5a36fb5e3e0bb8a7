namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface representing a multi-part key used for delegating control to objects used
    /// when performing operations such as Wiring.
    /// </summary>
    public interface IWireSurfaceScreenKey : IVenueElementMultiKey, System.IEquatable<IWireSurfaceScreenKey>, ILinqXml
    {
        /// <summary>
        /// Gets the surface type for this instance.
        /// </summary>
        WireSurfaceType SurfaceType { get; }
    }
}
