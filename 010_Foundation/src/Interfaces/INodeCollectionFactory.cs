/*
 * Builds node collections, room collections, buildings and resizable models from types or XML, and
 * releases simple venue items; keys default to null.
 */
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface INodeCollectionFactory
    {
        INodeCollection Create(DeviceContainerType type, string name, IVenueElementKey key = null);
        INodeCollection Create(RoomTypes type, string name, IVenueElementKey key = null);
        IRoomCollectionModel CreateRoomCollection(RoomTypes type, string name, IVenueElementKey key = null);
        IBuildingModel CreateBuilding(RoomTypes type, string name, int gridSize, IVenueElementKey key = null);

        /// <param name="gridSize">Value will be ignored in <paramref name="type"/> is not SimpleObjects.Floor</param>
        IResizableModel Create(SimpleObjects type, int gridSize);
        /// <summary>
        /// This overload builds a resizable model from a stored XML element rather than from a
        /// type.
        /// </summary>
        IResizableModel Create(XElement elem);

        void Release(ISimpleVenueItem model);
    }
}
