/*
 * Shared base for undoable link-folder create and delete commands. It holds the service package
 * and the folder key, and keeps an in-memory XML snapshot of a folder so that a subclass can later
 * rebuild an equivalent folder object for redo or undo.
 */
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public abstract class HiQnetLinkingUndoCreateDeleteFolderBase : ICommand, ILoadContrioServer
    {
        protected IHiQnetLinkServicePackage _hqLinkServicePackage;
        private IVenueElementKey _hqlinkFolderKey;
        private XElement _hqLinkFolderXml;
        public HiQnetLinkingUndoCreateDeleteFolderBase(IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
        }

        /// <summary>
        /// Key to the created link folder
        /// </summary>
        public IVenueElementKey HQLinkFolderKey
        {
            get
            { return _hqlinkFolderKey; }
            protected set
            { _hqlinkFolderKey = value; }
        }
        #region ICommand Members
        public abstract bool Execute();
        public abstract bool Unexecute();
        #endregion

        /// <summary>
        /// Serializes the folder to XML and keeps only the latest snapshot, so a later call
        /// replaces the earlier one.
        /// </summary>
        protected void CacheLinkFolder(IHiQnetLinkFolderModel linkFolder)
        {
            _hqLinkFolderXml = linkFolder.ToXml();
        }
        /// <summary>
        /// Builds a fresh folder from the folder manager's factory and loads the cached XML into
        /// it, inside a deserialization coordinator scope that ends with the using block; returns
        /// null if nothing has been cached yet.
        /// </summary>
        protected IHiQnetLinkFolderModel UncacheLinkFolder()
        {
            using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
            {
                if (_hqLinkFolderXml != null)
                {
                    IHiQnetLinkFolderModel folder = _hqLinkServicePackage.HQLinkFolderManager.FactoryLinkFolder();
                    folder.FromXml(_hqLinkFolderXml);
                    return folder;
                }
            }
            return null;
        }
    }
}
