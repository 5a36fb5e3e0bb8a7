/*
 * Room model that raises RoomAdded and RoomRemoved as its collection changes.
 */
namespace Foundation.Interfaces
{
	public interface IRoomCollectionModel : IRoomModel
	{
		event RoomCollectionChanged RoomAdded;
		event RoomCollectionChanged RoomRemoved;
	}
}
