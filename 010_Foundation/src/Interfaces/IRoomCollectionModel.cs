namespace Foundation.Interfaces
{
	/// <summary>
	/// Raised with the key of a room that was added or removed.
	/// </summary>
	public delegate void RoomCollectionChanged(IVenueElementKey key);
	public interface IRoomCollectionModel : IRoomModel
	{
		event RoomCollectionChanged RoomAdded;
		event RoomCollectionChanged RoomRemoved;
	}
}
