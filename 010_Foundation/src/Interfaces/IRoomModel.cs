namespace Foundation.Interfaces
{
    public interface IRoomModel : INodeCollection
    {
        RoomContainerType RoomContainerType { get; }
    }
}
