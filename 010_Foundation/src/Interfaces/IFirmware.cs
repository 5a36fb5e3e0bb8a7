/*
 * Declares firmware checks that compare a detected network node with its venue counterpart. They
 * report whether an update is needed and which binary files it requires, and there is a
 * package-loading entry point.
 */
using System.Collections.Generic;

using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IFirmware
    {
        bool NeedsFirmwareUpdate(IDetectedNode networkDevice, ISoundwebLondonNode venueDevice);
        IEnumerable<IBinFile> RequiredFirmware(IDetectedNode networkDevice, ISoundwebLondonNode venueDevice, out string softwareVersion, out bool irreversible);
        void ThreadLoadPackages(bool LoadData);
    }
}
