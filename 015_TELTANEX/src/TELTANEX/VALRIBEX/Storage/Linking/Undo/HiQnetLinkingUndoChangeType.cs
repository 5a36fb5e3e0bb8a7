/*
 * Undo command that switches a link between two link types, using the old and new types captured
 * when it is created. Both directions run the same helper with the stored enum value.
 */
using System;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoChangeType : ICommand, ILoadContrioServer
    {
        private IVenueElementKey _hqLinkKey;

        /// <summary>
        /// In UndoableChangeLinkType this is the controller's LinkType at the time the command is
        /// built.
        /// </summary>
        private Enum _oldLinkType;

        private Enum _newLinkType;

        private IHiQnetLinkServicePackage _hqLinkServicePackage;

        public HiQnetLinkingUndoChangeType(IVenueElementKey linkKey, Enum oldLinkType, Enum newLinkType, IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _hqLinkKey = linkKey;
            _oldLinkType = oldLinkType;
            _newLinkType = newLinkType;
        }

        public bool Execute()
        {
            return ChangeLinkTypeTo(_newLinkType);
        }

        public bool Unexecute()
        {
            return ChangeLinkTypeTo(_oldLinkType);
        }

        /// <summary>
        /// SetLinkType keeps the attached things, a Rebuild event follows, and the hosting node is
        /// asked to pick a new marker. If the node is not an ICanHostHiQnetLinks, the method
        /// returns false, but the type change has already been applied.
        /// </summary>
        private bool ChangeLinkTypeTo(Enum linkType)
        {
            IHiQnetLinkObject link = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);

            link.SetLinkType(linkType);

            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(_hqLinkKey, LinkChangeType.Rebuild);

            ICanHostHiQnetLinks linkingHostingNode = link.INode as ICanHostHiQnetLinks;

            if (linkingHostingNode != null)
            {
                linkingHostingNode.PickNewMarker("link type changed");
            }
            else
            {
                TelnetLog.Fail("Hosting node of link is not the right type");
                return false;
            }

            return true;
        }
    }
}
