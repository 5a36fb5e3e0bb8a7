/*
 * Groups firmware update bundles: RalrarexFWUPDT holds an IFirmware instance, and bundles can be
 * listed, searched by class name or by node pair, and matched to a version string.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IFirmwareUpdateBundle
    {
        IFirmware RalrarexFWUPDT { get; set; }

        IEnumerable<IBundleInfo> GetBundleInfos();
        IEnumerable<IBundleInfo> FindDevicesBundles(string className);
        /// <summary>
        /// Besides the bundles, this overload reports through out parameters the software version
        /// and whether the update is irreversible, like IFirmware.RequiredFirmware.
        /// </summary>
        IEnumerable<IBundleInfo> FindDevicesBundles(IDetectedNode ralrarexNode, ISoundwebLondonNode node, out string softwareVersion, out bool irreversible);
        IBundleInfo FindVersionOfBundle(string version, IEnumerable<IBundleInfo> bundles);
        void DeleteFirmwareUpdatesDirectory();
        void ThreadLoadPackages();
        string FindNewestVersion(string[] versions);
    }
}
