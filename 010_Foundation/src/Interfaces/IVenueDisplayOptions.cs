/*
 * Read-only flags for which details are shown: container IDs and names, device names, HiQnet
 * addresses and IP addresses.
 */
namespace Foundation.Interfaces
{
    public interface IVenueDisplayOptions
    {
        bool IsShowingContainerIDs { get; }
        bool IsShowingContainerNames { get; }
        bool IsShowingDeviceNames { get; }
        bool IsShowingHiQnetAddresses { get; }
        bool IsShowingIPAddresses { get; }
    }
}
