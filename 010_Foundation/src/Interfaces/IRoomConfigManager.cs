using System.Collections.Generic;
using System.Drawing;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
	public delegate void HandleActiveGroupChanged(IVenueElementKey combinableGroupKey, int activeGroupIndex);

   /// <summary>
   /// Manages room configurations and active groups for combinable groups; it clears on a file
   /// clear event and is saved as XML.
   /// </summary>
   public interface IRoomConfigManager : 
      IHandle<FileClearEvent>,
      IObserveRoomNameChanges,
      IHandleModeChanged<IModeEnteredMessage>,
      IHandleModeChanged<IModeLeftMessage>,
      ILinqXml
	{
      /// <summary>
      /// Sets a room combine processing object's configuration for a group in a way that can be
      /// redone; room keys are passed already sorted.
      /// </summary>
      void RedoableSetRoomConfigOfPOToRoomGroup(IVenueElementKey roomCombinePOKey, IVenueElementKey groupKey, IRoomConfig roomConfig, List<IVenueElementKey> sortedRoomKeys);
      void ChangePartitionNameInConfig(IVenueElementKey partitionModelKey, string newName);
      /// <summary>
      /// Adds the room to the active group at selectedActiveIndex, or takes it out.
      /// </summary>
      void ToggleRoomInActiveGroup(IVenueElementKey combinableGroupKey, IVenueElementKey roomKey, int selectedActiveIndex);
      /// <summary>
      /// Number of the active group that the room is in.
      /// </summary>
      uint GetActiveGroupOfRoom(IVenueElementKey roomKey);
      /// <summary>
      /// Null when the room has no active group colour.
      /// </summary>
      Color? GetActiveGroupColorOfRoom(IVenueElementKey roomKey);
      Color[] GetActiveGroupColorsForConfig(IVenueElementKey groupKey);
      /// <summary>
      /// Sets the colour of active group index in the given group.
      /// </summary>
      void SetActiveGroupColorOfRoom(IVenueElementKey groupkey, int index, Color color);
      bool IsRoomInActiveGroup(IVenueElementKey roomKey);
      event HandleActiveGroupChanged ActiveGroupsChanged;
      /// <summary>
      /// Raises ActiveGroupsChanged for the group, and resets the selection when resetSelection is
      /// true.
      /// </summary>
      void NotifyOfActiveGroupChanged(IVenueElementKey groupKey, bool resetSelection);
      void RemoveAllRoomsInConfigFromActiveGroups(IVenueElementKey combinableGroupKey);
		/// <summary>
		/// Returns the group key of the group that the po with poKey is being combined into
		/// </summary>
		/// <param name="poKey">Key of the room combine PO</param>
		/// <returns>Key of the group that the PO is being combined into</returns>
      IVenueElementKey GetGroupKeyFromPO(IVenueElementKey poKey);

      /// <summary>
      /// Called when combinable groups change.
      /// </summary>
      void CombinableGroupsChanged(ICombinableGroupsChangedEventArgs args);
	}
}
