namespace Foundation.Interfaces
{
    public interface IRoomModel : INodeCollection
    {
        RoomContainerType RoomContainerType { get; }
        /// <summary>
        /// The room's elements, read afresh at each enumeration.
        /// </summary>
        System.Collections.Generic.IEnumerable<IVenueItem> Items { get; }
        new IVenueItem Parent { get; set; }
    }
}
