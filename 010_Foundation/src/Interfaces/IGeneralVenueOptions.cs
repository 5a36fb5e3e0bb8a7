using System;
using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Venue-wide options that can be cloned, reverted to defaults and streamed as XML.
    /// </summary>
    public interface IGeneralVenueOptions : IHaveDefaultState, ICloneable, IStreamXml
    {
        bool FitToGrid { get; set; }
        /// <summary>
        /// Raised when FitToGrid changes, so dependent views can re-snap.
        /// </summary>
        event FitToGridChangedDelegate FitToGridChanged;
    }
}
