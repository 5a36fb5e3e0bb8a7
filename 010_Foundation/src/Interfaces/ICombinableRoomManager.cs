/*
 * Declares a manager of combinable groups, each built from a set of room keys. Callers add or
 * remove groups by room set or by group, ask which groups hold given rooms, and replace a group's
 * rooms through the group's key. It loads and saves as XML through ILinqXml and handles
 * FileClearEvent through Caliburn.Micro.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface ICombinableRoomManager : ILinqXml, IHandle<FileClearEvent>, ICombinableGroupNameChangeNotifier
    {
        void AddNewCombinableGroup(ISet<IVenueElementKey> roomsToCombine);
        void RemoveCombinableGroup(ICombinableGroup groupToRemove);
        void RemoveCombinableGroup(ISet<IVenueElementKey> roomsToRemove);
        bool IsThereAGroupWithAnyOfTheseRooms(ISet<IVenueElementKey> rooms);
        ICombinableGroup GetGroupWithTheseRooms(ISet<IVenueElementKey> rooms);
        IEnumerable<ICombinableGroup> GetGroupsFromRooms(ISet<IVenueElementKey> rooms);
        bool AreRoomsInSameGroup(ISet<IVenueElementKey> rooms); // the caller of this boolean will have to make sure the ICombinableGroup has more than one room
        ICollection<ICombinableGroup> CombinableGroups { get; }
        void WeakSubscribeForNotificationWhenGroupsChange(Action<ICombinableGroupsChangedEventArgs> callback);
        ISet<IVenueElementKey> GetSetOfRoomsInAnyCombinableGroup();
        void ChangeRoomsOfCombinableGroup(IVenueElementKey groupToChange, ISet<IVenueElementKey> roomKeysToApply);
        ICombinableGroup GetGroupByKey(IVenueElementKey _combinableGroupKey);
        bool ContainsGroupForKey(IVenueElementKey groupKey);
        ICombinableGroup GetGroupFromRoomKey(IVenueElementKey firstRoomKey);
        /// <summary>
        /// This and RoomConfigManager are write-only, so both collaborators are set from outside
        /// after construction rather than read back.
        /// </summary>
        IPartitionRemovalService PartitionRemovalService { set; }
        List<IVenueElementKey> ShowRoomPriorityDialog(IVenueElementKey groupKey);
        IRoomConfigManager RoomConfigManager { set; }
    }
}
