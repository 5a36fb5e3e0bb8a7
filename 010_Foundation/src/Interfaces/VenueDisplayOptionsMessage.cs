/*
 * Pairs the option that changed with five flags; the enum names beyond the first five are aliases
 * of those five.
 */
namespace Foundation.Interfaces
{
    /// <summary>
    /// Published when one of the venue display options changes; carries the current settings.
    /// </summary>
    public class VenueDisplayOptionsMessage
    {
        public enum DISPLAY_OPTION_CHANGED
        {
            CONTAINER_IDS,
            CONTAINER_NAMES,
            DEVICE_NAMES,
            HiQNET_ADDRESS,
            IP_ADDRESS,
            /// <summary>
            /// From here on each name aliases one of the first five values, so there are only five
            /// distinct values. A switch cannot list two aliases of one value, and ToString may
            /// print any alias.
            /// </summary>
            SHOW_CONTAINER_IDS = CONTAINER_IDS,
            SHOW_CONTAINER_NAMES = CONTAINER_NAMES,
            SHOW_DEVICE_NAMES = DEVICE_NAMES,
            SHOW_HIQ_ADDRESS = HiQNET_ADDRESS,
            SHOW_IP_ADDRESS = IP_ADDRESS,
            IsShowingContainerIDs = CONTAINER_IDS,
            IsShowingContainerNames = CONTAINER_NAMES,
            IsShowingDeviceNames = DEVICE_NAMES,
            IsShowingHiQnetAddresses = HiQNET_ADDRESS,
            IsShowingIPAddresses = IP_ADDRESS,
            ShowContainerIDs = CONTAINER_IDS,
            ShowContainerNames = CONTAINER_NAMES,
            ShowDeviceNames = DEVICE_NAMES,
            ShowHiQnetAddresses = HiQNET_ADDRESS,
            ShowIPAddresses = IP_ADDRESS,
        }

        /// <summary>
        /// Only says which flag changed; read the matching bool for its new state.
        /// </summary>
        public DISPLAY_OPTION_CHANGED OptionChanged { get; set; }
        public bool IsShowingContainerIDs { get; set; }
        public bool IsShowingContainerNames { get; set; }
        public bool IsShowingDeviceNames { get; set; }
        public bool IsShowingHiQnetAddresses { get; set; }
        public bool IsShowingIPAddresses { get; set; }
    }
}
