/*
 * Undo command that moves a link from its host link VD to another. Execute records the link's
 * address, removes it from its current host, gives it the next object index of the target VD, adds
 * it there and sends notifications. Unexecute moves it back to the VD whose key was stored as old
 * and restores the recorded address. Unexecute therefore depends on Execute having run first.
 */
using System;

using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoChangeHost : ICommand, ILoadContrioServer
    {
        private IVenueElementKey _hqLinkKey;

        private IVenueElementKey _newVDKey;

        private IVenueElementKey _oldVDKey;

        private IHiQnetLinkServicePackage _hqLinkServicePackage;

        /// <summary>
        /// Set only in Execute; Unexecute puts this address back.
        /// </summary>
        private UInt32 _oldAddress;

        public HiQnetLinkingUndoChangeHost(IVenueElementKey linkKey, IVenueElementKey oldVDKey, IVenueElementKey newVDKey, IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _hqLinkKey = linkKey;
            _oldVDKey = oldVDKey;
            _newVDKey = newVDKey;
        }

        public bool Execute()
        {
            IHiQnetLinkObject link = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);
            // The current host is read from the link's parent at run time rather than from a
            // stored key, so both directions remove the link from wherever it now sits.
            IHiQnetLinkVirtualDevice oldLinkVD = _hqLinkServicePackage.HQLinkManager.FindLinkVD(link.Parent.Key);

            IHiQnetLinkVirtualDevice newLinkVD = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_newVDKey);

            if (link == null || oldLinkVD == null || newLinkVD == null)
            {
                TelnetLog.Fail("Could not find all the necessary components for link move");
            }

            // Captured before the link's address is overwritten.
            _oldAddress = link.Address;

            // Remove old references
            oldLinkVD.RemoveLink(link);

            // Update model info
            link.SetAddressWithoutNotificationOrVDCorrection(newLinkVD.GetNextObjectIndex());

            // Add new references
            newLinkVD.AddLink(link);

            NotifyApplicationOfHostChange(link);

            return true;
        }

        public bool Unexecute()
        {
            IHiQnetLinkObject link = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);
            IHiQnetLinkVirtualDevice oldLinkVD = _hqLinkServicePackage.HQLinkManager.FindLinkVD(link.Parent.Key);

            IHiQnetLinkVirtualDevice newLinkVD = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_oldVDKey);

            if (link == null || oldLinkVD == null || newLinkVD == null)
            {
                TelnetLog.Fail("Could not find all the necessary components for link move");
            }

            // Remove old references
            oldLinkVD.RemoveLink(link);

            // Update model info
            link.SetAddressWithoutNotificationOrVDCorrection(_oldAddress);

            // Add new references
            newLinkVD.AddLink(link);

            NotifyApplicationOfHostChange(link);

            return true;
        }

        /// <summary>
        /// Reattaches the link's on/off state variable through
        /// AttachStateVariableToYearningControls, then raises a VDChanged link event; both
        /// directions call this after the move.
        /// </summary>
        private void NotifyApplicationOfHostChange(IHiQnetLinkObject link)
        {
            _hqLinkServicePackage.ControlLinkManager.AttachStateVariableToYearningControls(link.LinkingOnOffSV);

            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(_hqLinkKey, LinkChangeType.VDChanged);
        }
    }
}
