/*
 * Returns the SV configuration info for one control port, chosen by port type and index.
 */
namespace Foundation.Interfaces
{
    public interface ICrownControlPorts : IHaveControlPorts, IAddressableDevice, IParameterDatabaseDebug
    {
        ICrownControlPortInfo GetSVConfigurationInfo(ControlPortType cpType, int cpIndex);
    }
}
