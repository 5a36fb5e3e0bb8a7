using System;
using Foundation;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// The venue's networked audio options: AVB stream routing and the stream ID prefix.
    /// </summary>
    public interface IAudioVenueOptions : IHaveDefaultState, IStreamXml, IDeclone, ICloneable
    {
        AvbStreamMode AVBRoutingMechanism { get; set; }
        StreamIDPrefixScheme SelectedPrefixScheme { get; set; }
        string Prefix { get; set; }
        bool AVBVenueOptionsShownOnFirstDrop { get; set; }
    }
}
