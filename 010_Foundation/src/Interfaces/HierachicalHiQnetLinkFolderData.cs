using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A HiQnet link folder and the folders below it, as a tree built from the flat folder list.
    /// </summary>
    public class HierachicalHiQnetLinkFolderData
    {
        private readonly List<HierachicalHiQnetLinkFolderData> _childFolders = new List<HierachicalHiQnetLinkFolderData>();

        public HierachicalHiQnetLinkFolderData(IVenueElementKey folderKey)
        {
            FolderKey = folderKey;
        }

        public IVenueElementKey FolderKey { get; private set; }

        public IEnumerable<HierachicalHiQnetLinkFolderData> ChildFolders
        {
            get { return _childFolders; }
        }

        public void AddChild(HierachicalHiQnetLinkFolderData child)
        {
            _childFolders.Add(child);
        }

        /// <summary>
        /// Returns the folder data below this one (at any depth) whose key equals the given key, or null.
        /// </summary>
        public HierachicalHiQnetLinkFolderData FindDescendantFolderData(IVenueElementKey folderKey)
        {
            foreach (var child in _childFolders)
            {
                if (child.FolderKey.Equals(folderKey))
                    return child;

                var found = child.FindDescendantFolderData(folderKey);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// True when a folder below this one (at any depth) has the given key.
        /// </summary>
        public bool ContainsDescendant(IVenueElementKey folderKey)
        {
            return FindDescendantFolderData(folderKey) != null;
        }
    }
}
