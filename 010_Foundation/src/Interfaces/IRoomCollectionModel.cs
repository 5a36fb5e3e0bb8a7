namespace Foundation.Interfaces
{
	/// <summary>
	/// Raised with the key of a room that was added or removed.
	/// </summary>
	public interface IRoomCollectionModel : IRoomModel
	{
		event RoomCollectionChanged RoomAdded;
		event RoomCollectionChanged RoomRemoved;
	}
}
