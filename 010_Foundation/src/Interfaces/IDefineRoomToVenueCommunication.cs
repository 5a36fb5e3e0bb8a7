/*
 * Declares three parameterless commands: create a new floor, create a new building, and duplicate
 * floors.
 */
namespace Foundation.Interfaces
{
    public interface IDefineRoomToVenueCommunication
    {
        void CreateNewFloor();
        void CreateNewBuilding();
        void DuplicateFloors();
    }
}
