/*
 * A wire surface view model that exposes the key of its parent subconfiguration.
 */
namespace Foundation.Interfaces
{
    public interface ISubConfigurationSurfaceViewModel : IWireSurfaceViewModel
    {
        IVenueElementKey ParentSubConfigKey { get; }
    }
}
