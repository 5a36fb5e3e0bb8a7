using PMComponents.Interfaces;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// The amplifier count and the first HiQnet address of each house zone, for the amplifiers
    /// placed in new racks.
    /// </summary>
    public class PMRackAddressInformation : IPMRackAddressInformation
    {
        public bool IsAddressSpecified { get; set; }
        public int HouseLeftAmplifiersCount { get; set; }
        public int HouseRightAmplifiersCount { get; set; }
        public int HouseCentreAmplifiersCount { get; set; }
        public int HouseNoneAmplifiersCount { get; set; }
        public ushort HouseLeftAddress { get; set; }
        public ushort HouseRightAddress { get; set; }
        public ushort HouseCentreAddress { get; set; }
        public ushort HouseNoneAddress { get; set; }

        public void Clear()
        {
            IsAddressSpecified = false;
            HouseLeftAmplifiersCount = HouseRightAmplifiersCount = HouseCentreAmplifiersCount = HouseNoneAmplifiersCount = 0;
            HouseLeftAddress = HouseRightAddress = HouseCentreAddress = HouseNoneAddress = 0;
        }
    }
}
