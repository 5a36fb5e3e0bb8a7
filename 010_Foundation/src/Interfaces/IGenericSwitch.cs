using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This interface represents the IGenericSwitch.
    /// It adds relevant fields and functionality
    /// to represent a generic switch
    /// </summary>
    public interface IGenericSwitch : IPassiveDeviceModel, IStreamXml
    {
        /// <summary>
        /// Network switch model that tracks its online state and which MAC addresses appear on
        /// which port.
        /// </summary>
        bool IsOnline { get; }
        string CommunityString { get; set; }
        /// <summary>
        /// Keyed by port number.
        /// </summary>
        Dictionary<int, IPortAndConnectedDevice> ConnectedPortDict { get;}
        /// <summary>
        /// Replaces the stored port-to-device map with the supplied dictionary.
        /// </summary>
        void UpdatePortNumberAndMACEntryStore(Dictionary<int, IPortAndConnectedDevice> portAndMACDict);
        event SwitchOnlineStatusChangedHandler SwitchOnlineStatusChanged;
        event SwitchPortStatusChangedHandler SwitchPortStatusChanged;
        /// <summary>
        /// Separate changing and changed events let subscribers act before and after the address
        /// moves.
        /// </summary>
        event IPAddressChangingHandler IPAddressChanging;
        event IPAddressChangedHandler IPAddressChanged;
        void UpdateSwitchStatus();
        /// <summary>
        /// The type argument selects which MAC list the address is removed from.
        /// </summary>
        void RemoveDeviceMACAddress(int portNumber, MACListType type, string deviceMACAddress);
    }
}
