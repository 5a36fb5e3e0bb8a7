
/*
 * Gives access to the Soundweb London node behind this surface.
 */
namespace Foundation.Interfaces
{
    public interface IAmASoundwebLondonSurface
    {
        ISoundwebLondonNode GetDevice { get; }
    }
}
