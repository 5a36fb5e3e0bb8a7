namespace Foundation.Interfaces
{
    public interface IRoomModel : IVenueItem
    {
        RoomContainerType RoomContainerType { get; }
    }
}
