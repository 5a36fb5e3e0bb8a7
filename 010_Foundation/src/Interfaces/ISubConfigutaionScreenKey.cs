/*
 * A wire surface screen key that also carries the key of its parent element.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface ISubConfigutaionScreenKey : IWireSurfaceScreenKey
    {
        IVenueElementKey ParentKey { get; }
    }
}
