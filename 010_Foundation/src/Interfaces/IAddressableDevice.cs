
namespace Foundation.Interfaces
{
    /// <summary>
    /// Venue device that has a network address, discovery state and locate state.
    /// </summary>
    public interface IAddressableDevice : IVenueDevice
    {
        ushort Address { get; }
        bool IsDiscovered { get; }
        bool IsLocateOn { get; }
       
        bool Clipped { get; }

        /// <summary>
        /// this is a flag for a new device to display if the venue file had a 
        /// device with an ip/port that is discovered
        /// </summary>
        bool IsMatched { get; set; }

        /// <summary>
        /// Supports 4.0 to 4.4 migration
        /// </summary>
        bool WasMatched { get; set; }

        /// <summary>
        /// Supports 4.0 to 4.4 migration
        /// </summary>
        bool WasOnline { get; }

        /// <summary>
        /// Network details of the node as saved in the venue.
        /// </summary>
        ITCPNetInfo VenueNodeNetInfo { get; }

        /// <summary>
        /// True when this device conflicts with another one.
        /// </summary>
        bool IsConflict { get; }
    }
}
