// Stands in for the firmware update bundles, which are not part of these sources: no bundle is
// installed.
namespace FirmwareUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Interfaces;

    /// <summary>
    /// The firmware update bundles the program knows, looked up by device class and version.
    /// </summary>
    public class FirmwareUpdateBundle : IFirmwareUpdateBundle
    {
        private static readonly FirmwareUpdateBundle _instance = new FirmwareUpdateBundle();
        private readonly List<IBundleInfo> _bundles = new List<IBundleInfo>();

        public static FirmwareUpdateBundle FirmwareUpdate
        {
            get { return _instance; }
        }

        public IFirmware RalrarexFWUPDT { get; set; }

        public IEnumerable<IBundleInfo> GetBundleInfos()
        {
            return _bundles.ToList();
        }

        public IEnumerable<IBundleInfo> FindDevicesBundles(string className)
        {
            return _bundles.Where(b => b.productClassIds != null && b.productClassIds.Contains(className)).ToList();
        }

        public IEnumerable<IBundleInfo> FindDevicesBundles(IDetectedNode ralrarexNode, ISoundwebLondonNode node, out string softwareVersion, out bool irreversible)
        {
            softwareVersion = ralrarexNode.SoftwareVersion;
            irreversible = false;
            var bundles = FindDevicesBundles(ralrarexNode.ClassName).ToList();
            var newest = FindVersionOfBundle(FindNewestVersion(bundles.Select(b => b.version).ToArray()), bundles);
            if (newest != null)
            {
                softwareVersion = newest.version;
                irreversible = newest.downgradeList != null && !newest.downgradeList.Contains(ralrarexNode.SoftwareVersion);
            }
            return bundles;
        }

        public IBundleInfo FindVersionOfBundle(string version, IEnumerable<IBundleInfo> bundles)
        {
            return bundles.FirstOrDefault(b => b.version == version);
        }

        /// <summary>
        /// No bundle is downloaded, so there is no directory to clear.
        /// </summary>
        public void DeleteFirmwareUpdatesDirectory()
        {
        }

        /// <summary>
        /// No bundle ships with the program, so there is nothing to load.
        /// </summary>
        public void ThreadLoadPackages()
        {
        }

        /// <summary>
        /// Versions compare by their dotted numbers; one that does not read as a version counts as
        /// the oldest.
        /// </summary>
        public string FindNewestVersion(string[] versions)
        {
            return versions.Where(v => v != null).OrderByDescending(v =>
            {
                Version parsed;
                return Version.TryParse(v, out parsed) ? parsed : new Version(0, 0);
            }).FirstOrDefault();
        }
    }
}
