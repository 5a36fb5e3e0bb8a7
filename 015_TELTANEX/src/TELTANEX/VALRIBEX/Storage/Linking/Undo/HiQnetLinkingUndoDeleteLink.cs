/*
 * Undoable command that deletes an existing link and can restore it. Execute saves the link to the
 * command's file, announces and disposes it, removes it from its virtual device and detaches it
 * from its parent folder if it had one. Unexecute reloads the link from the file, adds it back and
 * re-attaches it to that folder.
 */
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoDeleteLink : HiQnetLinkingUndoCreateDeleteLinkBase
    {
        private IVenueElementKey _parentFolder;
        public HiQnetLinkingUndoDeleteLink(IVenueElementKey linkKey, IVenueElementKey hqVirtualDeviceKey, IHiQnetLinkServicePackage hqLinkServicePackage)
            : base(hqVirtualDeviceKey, hqLinkServicePackage)
        {
            _parentFolder = null;
            HQLinkKey = linkKey;
        }
        #region ICommand Members
        public override bool Execute()
        {
            IHiQnetLinkVirtualDevice vd = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_hqVirtualDeviceKey);
            IHiQnetLinkObject linkModel = _hqLinkServicePackage.HQLinkManager.FindLink(HQLinkKey);
            if (vd != null && linkModel != null)
            {
                // Saved before Dispose so the file holds the link's state while the link is still
                // intact; each Execute overwrites the file.
                CacheLink(linkModel);
                _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(linkModel.Key, LinkChangeType.DELETED);
                linkModel.Dispose();
                vd.RemoveLink(linkModel);
                // The parent is looked up after removal from the device and remembered so
                // Unexecute can re-attach; a link with no parent keeps null and is not
                // re-attached.
                _parentFolder = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(linkModel.Key);
                if (_parentFolder != null)
                {
                    _hqLinkServicePackage.HQLinkFolderManager.UnregisterChildToFolder(linkModel.Key);
                }
                return true;
            }
            else
            {
                TelnetLog.Fail("Could not find necessary components for link delete");
                return false;
            }
        }
        public override bool Unexecute()
        {
            IHiQnetLinkVirtualDevice vd = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_hqVirtualDeviceKey);
            if (vd != null)
            {
                // Needs a prior Execute, since the file is only written there.
                IHiQnetLinkObject linkModel = UncacheLink();
                vd.AddLink(linkModel);
                if (_parentFolder != null)
                {
                    _hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(linkModel.Key, _parentFolder);
                }
                _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(linkModel.Key, LinkChangeType.CREATED);
                return true;
            }
            else
            {
                TelnetLog.Fail("Could not find linking virtual device for link model undelete");
                return false;
            }
        }
        #endregion
    }
}
