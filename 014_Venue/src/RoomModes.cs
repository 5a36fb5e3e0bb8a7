namespace Venue
{
    /// <summary>
    /// Room modes; in the room designer products may be dropped on any layer.
    /// </summary>
    public enum RoomModes
    {
        RoomDesigner,
    }
}
