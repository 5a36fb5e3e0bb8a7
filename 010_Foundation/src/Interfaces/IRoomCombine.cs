using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
   /// <summary>
   /// Processing object for combining rooms; it cannot be added to sub-configurations and is only
   /// sometimes copyable.
   /// </summary>
   public interface IRoomCombine :
      IProcessingObject,
      ISometimesCanCopy,
      IHavePreDelete,
      ICantBeAddedToSubConfigurations
   {
      bool PriorityPartitionMode { get; }

      /// <summary>
      /// Used by the window that shows the partition configuration for the combine master control panel.
      /// </summary>
      /// <param name="roomCombinesInvolved"></param>
      /// <param name="keyOfTheRoomWeAreFocusingOn"></param>
      /// <returns></returns>
      XElement CreateConglomerateControlPanel(List<IRoomCombine> roomCombinesInvolved, IVenueElementKey keyOfTheRoomWeAreFocusingOn);

      /// <summary>
      /// Puts the room data into AC2; pass false to skip the compile step.
      /// </summary>
      void SetRoomDataInAC2(bool needCompile = true);

      bool AttachedToVenueControls { get; }
   }
}
