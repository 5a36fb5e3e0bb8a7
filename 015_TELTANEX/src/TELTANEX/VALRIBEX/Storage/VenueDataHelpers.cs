using System.Drawing;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Makes the venue data a device keeps of its place: the room (the folder above its
    /// container), the container's number, name, kind and GUID, and its cell in the container.
    /// </summary>
    public static class VenueDataHelpers
    {
        public static VenueData Populate(IVenueItem item)
        {
            var data = new VenueData();
            var container = item == null ? null : item.Parent as NodeCollection;
            if (container == null)
            {
                return data;
            }

            data.ContainerName = container.Name;
            data.ContainerType = container.ContainerType;
            var id = container as Interfaces.INodeCollectionId;
            if (id != null)
            {
                data.ContainerId = id.ID;
            }
            var rack = container as Rack;
            if (rack != null)
            {
                data.ContainerGuid = rack.ContainerGuid;
            }
            var room = container.Parent as NodeCollection;
            if (room != null)
            {
                data.Room = room.Name;
            }

            var grid = container as GriddedNodeCollection;
            int column = 0, row = 0, position = 0;
            if (grid != null && grid.TryGetItemPosition(item, ref column, ref row, ref position))
            {
                data.ContainerPosition = new Point(column, row);
                data.GriddedNodePosition = (ushort)position;
            }
            return data;
        }

        /// <summary>
        /// The venue data of the cell at location in a linked array; reverse takes the mirrored
        /// column instead, for a linked array that faces the other way.
        /// </summary>
        public static VenueData Populate(CircuitableGriddedNodeCollection array, Point location, bool reverse)
        {
            return new VenueData
            {
                ContainerName = array.Name,
                ContainerType = array.ContainerType,
                ContainerId = array.ID,
                ContainerPosition = reverse ? new Point(array.AliasedColumn(location.X), location.Y) : location
            };
        }
    }
}
