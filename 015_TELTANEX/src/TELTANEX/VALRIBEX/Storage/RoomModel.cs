using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A room of the venue: a node collection named after the room given in a device's venue data,
    /// holding that room's racks and containers.
    /// </summary>
    public class RoomModel : NodeCollection, IRoomModel
    {
        public RoomModel(string name, IVenueElementKey key = null)
            : base(name, key)
        {
        }

        public RoomContainerType RoomContainerType
        {
            get { return RoomContainerType.Room; }
        }

        public IEnumerable<IVenueItem> Items
        {
            get { return Collection.OfType<IVenueItem>(); }
        }
    }
}
