using Caliburn.Micro;
using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// Checks, once devices are matched and synchronised, that their firmware lets the design go
    /// online with them, and offers the firmware update when it does not. The tools ribbon, which
    /// shows the update, is looked up when it is needed.
    /// </summary>
    public class PMGoOnlineVerificationManager : IPMGoOnlineVerification
    {
        private readonly INodeAggregator _nodeAggregator;
        private readonly IPMNodeCollectionManager _pmNodeCollectionManager;

        public PMGoOnlineVerificationManager(INodeAggregator nodeAggregator, IPMNodeCollectionManager pmNodeCollectionManager)
        {
            _nodeAggregator = nodeAggregator;
            _pmNodeCollectionManager = pmNodeCollectionManager;
        }

        /// <summary>
        /// Looks at every matched online device; the most severe firmware problem found is offered
        /// for update, naming the device it was found on.
        /// </summary>
        public void CheckIfFirmwareAllowsUsOnline()
        {
            ushort nodeAddress;
            FirmwareStatus status = _nodeAggregator.CheckFirmware(out nodeAddress);
            if (status != FirmwareStatus.Unknown)
            {
                ShowFirmwareUpdate(string.Format("The firmware of the device at address {0} needs attention ({1}).", nodeAddress, status));
            }
        }

        public void CheckFirmwareStatus(ushort nodeAdress)
        {
            if (_pmNodeCollectionManager.IsFirmwareUpdateRequired(nodeAdress))
            {
                ShowFirmwareUpdate(string.Format("The device at address {0} needs a firmware update.", nodeAdress));
            }
        }

        private static void ShowFirmwareUpdate(string message)
        {
            IoC.Get<IPMToolsRibbonViewModel>().ShowFirmwareUpdateWithMessage(message);
        }
    }
}
