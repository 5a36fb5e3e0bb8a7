/*
 * Marker that extends IAmASoundwebLondonSurface and adds no members.
 */
namespace Foundation.Interfaces
{
    public interface ISoundwebLondonSurfaceViewModel : IAmASoundwebLondonSurface
    {
    }
}
