/*
 * Undoable command that creates a new, empty link folder; the first Execute builds and caches it,
 * later Executes (redo) restore it from the cache, and Unexecute unregisters it.
 */
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoCreateFolder : HiQnetLinkingUndoCreateDeleteFolderBase
    {
        private bool _hasExecuted;
        public HiQnetLinkingUndoCreateFolder(IHiQnetLinkServicePackage hqLinkServicePackage)
            : base(hqLinkServicePackage)
        {
            _hasExecuted = false;
        }

        #region ICommand Members
        /// <summary>
        /// On the first run a new folder comes from the factory, and its key is remembered, it is
        /// registered and it is snapshotted. On redo the folder is rebuilt from that snapshot
        /// instead of being created again, and both paths announce CREATED for the remembered key.
        /// </summary>
        public override bool Execute()
        {
            if (!_hasExecuted)
            {
                _hasExecuted = true;
                IHiQnetLinkFolderModel folder = _hqLinkServicePackage.HQLinkFolderManager.FactoryLinkFolder();
                HQLinkFolderKey = folder.Key;
                _hqLinkServicePackage.HQLinkFolderManager.RegisterLinkFolder(folder);
                CacheLinkFolder(folder);
            }
            else
            {
                IHiQnetLinkFolderModel folder = UncacheLinkFolder();
                _hqLinkServicePackage.HQLinkFolderManager.RegisterLinkFolder(folder);
            }
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(HQLinkFolderKey, LinkFolderChangeType.CREATED);
            return true;
        }
        public override bool Unexecute()
        {
            _hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(HQLinkFolderKey);
            // DELETED is announced before the folder is unregistered, so the folder is still
            // registered while listeners handle the event.
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(HQLinkFolderKey, LinkFolderChangeType.DELETED);
            _hqLinkServicePackage.HQLinkFolderManager.UnregisterLinkFolder(HQLinkFolderKey);

            return true;
        }
        #endregion
    }
}
