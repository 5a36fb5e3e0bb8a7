/*
 * Keyed by an IVenueElementKey and exposes its node and IQNetAddress.
 */
using Foundation.Interfaces;
using Utilities;

namespace Foundation
{
    public interface ISVObject : IHaveKey<IVenueElementKey>
    {
        INode INode { get; }
        IQNetAddress IQAddress { get; }
    }
}
