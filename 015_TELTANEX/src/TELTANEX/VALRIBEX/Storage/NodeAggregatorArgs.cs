using System;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What the node collection manager is made with: the product catalogue, the thread to call
    /// back on, the network and sync preferences, the firmware helpers, and the application.
    /// </summary>
    public class NodeAggregatorArgs
    {
        public ProductInfoCollection products;
        public ISynchronizeInvoke synchronizeInvoke;
        public INetworkPreferences networkPrefs;
        public SyncPreferences syncPrefs;
        public string installDir;
        public IFirmware BLUFirmwareHelper;
        public IFirmwareUpdateBundle FirmwareBundleHelper;
        /// <summary>
        /// Answers the device-info queries of discovery; the manager answers them itself when none
        /// is given.
        /// </summary>
        public IQueryDeviceInfo queryDeviceInfo;
        public IntPtr parentHWnd;
        public ISimpleApplication simpleApp;
    }
}
