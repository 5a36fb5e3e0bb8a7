/*
 * Maps a device state variable to its SvFieldType.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ISvFieldTypeFinder
    {
        SvFieldType GetSvFieldType(IDeviceStateVariable stateVariable);
    }
}
