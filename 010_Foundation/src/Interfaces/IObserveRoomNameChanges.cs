namespace Foundation.Interfaces
{
    public interface IObserveRoomNameChanges
    {
        // This is implemented by the VeuVM but that is internal, we just need to harness the event to pull the trigger
        void HandleRoomNameChanged(IVenueElementKey roomKey, string newName);
    }
}
