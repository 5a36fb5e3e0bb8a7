/*
 * Named, keyed group of rooms that can be written as XML. Partitions are added and removed one at
 * a time. Two dictionaries map room keys to sets of partition keys and partition keys to sets of
 * room keys. The group can be renamed without creating an undo step.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ICombinableGroup : IUniqueDesignation<IVenueElementKey>, INameable, ILinqXml, IDisposable
    {
        ISet<IVenueElementKey>                                  RoomsInGroup { get; set; }

        bool                                                    NameHasBeenDecided { get; }
        IUniqueIncrementingNameGenerator                        PartitionNameGenerator { get; }
        IDictionary<IVenueElementKey, ISet<IVenueElementKey>>   RoomToPartitions { get; set; }
        IDictionary<IVenueElementKey, ISet<IVenueElementKey>>   PartitionToRooms { get; set; }

        void AddPartition(IPartitionModel partition);
        void SetNameWithoutCreatingUndo(string newName);
        void RemovePartition(IPartitionModel partition);
    }
}
