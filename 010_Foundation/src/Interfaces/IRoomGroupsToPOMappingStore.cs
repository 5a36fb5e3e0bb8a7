/*
 * Two-way store linking groups to room combine POs. GroupsToPOs maps a group key to a set of PO
 * keys, while POsToGroups maps each PO key back to a single group key. Mappings are added and
 * removed through the Undoable methods, and MappingChangedEvent carries MappingChangedEventArgs.
 * The store also handles FileClearEvent and serializes through ILinqXml.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
   public interface IRoomGroupsToPOMappingStore : 
      ILinqXml,
      IHandle<FileClearEvent>
	{
	   Dictionary<IVenueElementKey, HashSet<IVenueElementKey>> GroupsToPOs { get; }
		Dictionary<IVenueElementKey, IVenueElementKey> POsToGroups { get; }

		void UndoableAddMapping(IVenueElementKey groupKey, IVenueElementKey poKey);
		void UndoableRemoveMapping(IVenueElementKey groupKey, IVenueElementKey poKey);

		ISet<IRoomCombine> GetRoomCombinePOsForGroup(IVenueElementKey groupKey);
		ISet<IRoomCombine> GetSisterRoomCombinePOsForPO(IVenueElementKey poKey);
		void UndoableRemoveAllMappingsForGroup(IVenueElementKey groupKey);
		event EventHandler<MappingChangedEventArgs> MappingChangedEvent;
	}
}
