/*
 * Static helpers: the marker and config methods return without acting on their arguments, and the
 * device-name lookup returns a new empty list for any device type.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Utilities;

namespace RALRAREX.Common
{
    public static class SoundwebLondonNode
    {
        public static void UpdateMarker(ushort nodeid, string reason)
        {
        }

        public static void CompileEmptyConfigs()
        {
        }
    }

    public static class LogicHelper
    {
        public static List<NameAndAddress> GetAllDeviceNames(DeviceType devtype)
        {
            return new List<NameAndAddress>();
        }
    }
}
