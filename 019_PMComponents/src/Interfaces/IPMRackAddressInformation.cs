/*
 * Rack address contract holding an int amplifier count and a ushort address for each of four house
 * positions (left, right, centre and none), plus an address-specified flag and Clear.
 */
namespace PMComponents.Interfaces
{
    public interface IPMRackAddressInformation
    {
        bool IsAddressSpecified { get; set; }
        int HouseLeftAmplifiersCount { get; set; }
        int HouseRightAmplifiersCount { get; set; }
        int HouseCentreAmplifiersCount { get; set; }
        int HouseNoneAmplifiersCount { get; set; }
        ushort HouseLeftAddress { get; set; }
        ushort HouseRightAddress { get; set; }
        ushort HouseCentreAddress { get; set; }
        ushort HouseNoneAddress { get; set; }
        void Clear();
    }
}
