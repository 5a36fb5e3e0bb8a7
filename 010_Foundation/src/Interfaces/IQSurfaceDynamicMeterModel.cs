/*
 * Surface meter model recording which wire is metered, by both key and model, along with an Svid,
 * pinned state, position and surface key.
 */
using System.Windows;

namespace Foundation.Interfaces
{
   public interface IQSurfaceDynamicMeterModel :
      IQSurfaceControlModel
   {
      bool Pinned { get; set; }
      ushort Svid { get; set; }
      IVenueElementKey KeyOfWireBeingMetered { get; set; }
      IWireModel WireModelBeingMetered { get; set; }
      Point Position { get; set; }
      IWireSurfaceScreenKey SurfaceKey { get; set; }
   }
}
