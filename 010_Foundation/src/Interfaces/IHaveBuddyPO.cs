/*
 * Processing object paired with a linked buddy, reporting the buddy's class ID.
 */
namespace Foundation.Interfaces
{
    public interface IHaveBuddyPO : IProcessingObject
    {
        ushort BuddyPOClass();
        IVenueElementKey LinkedBuddy { get; set; }
    }
}
