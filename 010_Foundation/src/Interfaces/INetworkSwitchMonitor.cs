using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace Foundation.Interfaces
{
    /// <summary>
    /// Application-wide monitor of network switches.
    /// </summary>
    public interface INetworkSwitchMonitor : IApplicationDependency
    {
        /// <summary>
        /// List of switches received through periodic messages from SI
        /// </summary>
        ReadOnlyCollection<IGenericSwitch> NetworkSwitches { get; }

        /// <summary>
        /// Subscribe for the handler for receiving the SwitchMonitorReceived event
        /// </summary>
        event ISwitchMonitoredHandler SwitchMonitored;

        /// <summary>
        /// Returns the Switch the source device is matched connected to.
        /// </summary>
        /// <param name="deviceMACAddress">Specifies the MAC address of the Device</param>
        /// <param name="switchPortNumber">Specified 1-based port number of the found switch</param>
        /// <param name="ignorePortsWithMultipleMACEntries">Specifies whether or not ignore ports with multiple MAC entries while searching of the matching device</param>
        IGenericSwitch GetSwitchFromDeviceMACAddress(MACListType type, string deviceMACAddress, out int switchPortNumber, bool checkOnlineSwitchOnly = true, bool ignorePortsWithMultipleMACEntries = true);
    }
}
