using System.Collections.Generic;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// One amplifier channel: its device and channel number, and the channels linked to it (for
   /// example the other half of a bridged or stereo pair).
   /// </summary>
   public interface IChannelData
   {
      IVenueElementKey DeviceKey { get; }
      int ChannelNumber { get; }
      bool HasLinkedChannels { get; }
      List<int> LinkedChannels { get; }
   }
}
