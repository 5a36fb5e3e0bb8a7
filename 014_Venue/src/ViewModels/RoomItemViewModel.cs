namespace Venue.ViewModels
{
    using Foundation;

    /// <summary>
    /// A room dragged from the toolbox onto the venue; the drop creates a room of its type.
    /// </summary>
    public class RoomItemViewModel
    {
        public RoomTypes RoomType { get; set; }
    }
}
