/*
 * Declares a cloneable pairing of a key with a settable height in units.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IContainerSpaceInfo : ICloneable
    {
        IVenueElementKey Key { get; }
        double HeightUnits { get; set; }
    }
}
