using System;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// The venue's self-healing option.
    /// </summary>
    public interface ISelfHealingVenueOptions : IHaveDefaultState, IStreamXml, IDeclone, ICloneable
    {
        bool EnableSelfHealing { get; set; }
    }
}
