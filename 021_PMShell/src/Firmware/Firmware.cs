// Stands in for the device firmware packages, which are not part of these sources: no package is
// installed, so no device is found to need one.
namespace RALRAREX.Firmware
{
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Interfaces;

    /// <summary>
    /// Finds the firmware files a device needs to run the design: those of the installed packages
    /// for the device's class whose version differs from the device's own.
    /// </summary>
    public class Firmware : IFirmware
    {
        private readonly List<IBundleInfo> _packages = new List<IBundleInfo>();

        public bool NeedsFirmwareUpdate(IDetectedNode networkDevice, ISoundwebLondonNode venueDevice)
        {
            string softwareVersion;
            bool irreversible;
            return RequiredFirmware(networkDevice, venueDevice, out softwareVersion, out irreversible).Any();
        }

        public IEnumerable<IBinFile> RequiredFirmware(IDetectedNode networkDevice, ISoundwebLondonNode venueDevice, out string softwareVersion, out bool irreversible)
        {
            softwareVersion = networkDevice.SoftwareVersion;
            irreversible = false;
            var package = _packages.FirstOrDefault(p => p.productClassIds != null && p.productClassIds.Contains(networkDevice.ClassName));
            if (package == null || package.version == networkDevice.SoftwareVersion)
            {
                return Enumerable.Empty<IBinFile>();
            }
            softwareVersion = package.version;
            irreversible = package.downgradeList != null && !package.downgradeList.Contains(networkDevice.SoftwareVersion);
            return package.parsedFiles == null ? Enumerable.Empty<IBinFile>() : package.parsedFiles.Values.OfType<IBinFile>().ToList();
        }

        /// <summary>
        /// No package ships with the program, so there is nothing to load.
        /// </summary>
        public void ThreadLoadPackages(bool LoadData)
        {
        }
    }
}
