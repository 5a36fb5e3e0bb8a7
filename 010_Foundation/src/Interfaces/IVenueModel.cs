using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The venue's elements by key: finds, inserts, moves and removes devices and containers.
    /// </summary>
    public interface IVenueModel : ISupportSimpleModels, IStreamXml
    {
        int MatchedDeviceCount { get; }

        IVenueItem Find(IVenueElementKey key);

        /// <summary>
        /// Makes a device of the product and puts it into the parent (the venue when null).
        /// </summary>
        IVenueDevice CreateAndInsertDevice(IProductInfo productInfo, IVenueElementKey parentKey = null, Point? location = null,
            ushort nodeAddr = 0, string name = null, IDeviceCreationSettings initialConfiguration = null);

        void InsertDevice(IVenueDevice model, IVenueElementKey parentKey = null, Point? location = null);

        bool RemoveAndDeleteDevice(IVenueElementKey deviceKey);

        void MoveToContainer(IVenueElementKey itemKey, IVenueElementKey parentKey, Point insertPosition, bool needsUndo = true);
        /// <summary>
        /// Moves the item to the end of the container, with undo.
        /// </summary>
        void MoveToContainer(IVenueElementKey itemKey, IVenueElementKey parentKey);

        void Remove(IVenueElementKey key);

        bool ChangeElementKey(IVenueElementKey oldKey, IVenueElementKey newKey);

        void ExportToXml(IList<ISimpleVenueItem> elementList, XmlTextWriter w);

        INodeCollection CreateAndAdd(DeviceContainerType type, IVenueElementKey key = null, IVenueElementKey parentKey = null, string name = null);

        INodeCollection CreateAndAdd(RoomTypes roomType, IVenueElementKey key = null);

        /// <summary>
        /// Makes a room of the type without adding it to the venue.
        /// </summary>
        INodeCollection Create(RoomTypes roomType, IVenueElementKey key = null);

        IRoomCollectionModel CreateAndAddRoomCollection(RoomTypes roomType, IVenueElementKey key = null);

        IBuildingModel CreateAndAddBuilding(RoomTypes type, int gridSize, IVenueElementKey key = null);

        void Add(INodeCollection container);
    }
}
