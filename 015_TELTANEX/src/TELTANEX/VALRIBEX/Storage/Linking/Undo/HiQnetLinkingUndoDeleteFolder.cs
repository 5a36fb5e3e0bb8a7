/*
 * Undoable command that deletes a link folder together with its children. On the first Execute it
 * snapshots the folder, turns each child key into its own delete command (a nested folder delete
 * or a link delete) and remembers the parent folder. Every Execute then runs those child commands
 * before unregistering the folder. Unexecute restores the folder first and then undoes the child
 * deletions, so the same child command list drives both directions.
 */
using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoDeleteFolder : HiQnetLinkingUndoCreateDeleteFolderBase
    {
        private bool _hasExecuted;
        private List<ICommand> _undoDeleteCommands;
        private IEnumerable<IVenueElementKey> _cachedFolderChildren;
        private IVenueElementKey _parentFolder;
        public HiQnetLinkingUndoDeleteFolder(IVenueElementKey linkFolderKey, IHiQnetLinkServicePackage hqLinkServicePackage)
            : base(hqLinkServicePackage)
        {
            HQLinkFolderKey = linkFolderKey;
            _hasExecuted = false;
            _undoDeleteCommands = new List<ICommand>();
        }
        #region ICommand Members
        public override bool Execute()
        {
            IHiQnetLinkFolderModel folder = _hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(HQLinkFolderKey);
            if (!_hasExecuted)
            {
                _hasExecuted = true;
                CacheLinkFolder(folder);
                // ToList fixes the set of child keys at the first run, before any child is
                // unregistered.
                _cachedFolderChildren = _hqLinkServicePackage.HQLinkFolderManager.FindAllChildComponentsForFolder(folder.Key).ToList<IVenueElementKey>();
                foreach (IVenueElementKey childKey in _cachedFolderChildren)
                {
                    IHiQnetLinkFolderModel childFolder = _hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(childKey);
                    IHiQnetLinkObject childLink = _hqLinkServicePackage.HQLinkManager.FindLink(childKey);
                    if (childFolder != null)
                    {
                        _undoDeleteCommands.Add(new HiQnetLinkingUndoDeleteFolder(childFolder.Key, _hqLinkServicePackage));
                    }
                    else if (childLink != null)
                    {
                        // The link's parent key is passed as the virtual device key that the link
                        // delete command looks up.
                        _undoDeleteCommands.Add(new HiQnetLinkingUndoDeleteLink(childLink.Key, childLink.Parent.Key, _hqLinkServicePackage));
                    }
                    else
                    {
                        // A child that is neither a folder nor a link stops the command with false
                        // before anything is deleted.
                        TelnetLog.Fail("Could not find child component of link folder. This will result in a critical failure of the undo");
                        return false;
                    }
                }
                _parentFolder = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(folder.Key);
            }
            // Children are deleted in list order; on the first failure the method returns false,
            // children already deleted stay deleted, and the folder itself stays registered.
            foreach (ICommand undoDeleteCommand in _undoDeleteCommands)
            {
                bool success = undoDeleteCommand.Execute();
                if (!success)
                {
                    TelnetLog.Fail("An error occured during link folder delete execute");
                    return false;
                }
            }
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(HQLinkFolderKey, LinkFolderChangeType.DELETED);
            _hqLinkServicePackage.HQLinkFolderManager.UnregisterLinkFolder(HQLinkFolderKey);
            // Only a folder that had a parent is detached from it.
            if (_parentFolder != null)
            {
                _hqLinkServicePackage.HQLinkFolderManager.UnregisterChildToFolder(folder.Key);
            }

            return true;
        }
        public override bool Unexecute()
        {
            IHiQnetLinkFolderModel folder = UncacheLinkFolder();
            _hqLinkServicePackage.HQLinkFolderManager.RegisterLinkFolder(folder);
            if (_parentFolder != null)
            {
                // Re-attaching to the remembered parent restores the folder's place in the folder
                // tree.
                _hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(folder.Key, _parentFolder);
            }
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(HQLinkFolderKey, LinkFolderChangeType.CREATED);
            // Child undos run after the folder is back, so a restored child link can be registered
            // to this folder again; they run in the same order as Execute, not reversed.
            foreach (ICommand undoDeleteCommand in _undoDeleteCommands)
            {
                bool success = undoDeleteCommand.Unexecute();
                if (!success)
                {
                    TelnetLog.Fail("An error occured during link folder delete unexecute");
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
