using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Linking.Undo;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Holds the collection of folders and provides the only location for CRUD operations on the
    /// folders
    /// </summary>
    public class HiQnetLinkFolderManager : IHiQnetLinkFolderManager
    {
        /// <summary>
        /// The HQ Link service package to build the link components from
        /// </summary>
        private readonly IHiQnetLinkServicePackage _hqLinkServicePackage;

        /// <summary>
        /// The key factory to build keys from
        /// </summary>
        private readonly IVenueElementKeyFactory _keyFactory;

        /// <summary>
        /// A dictionary of link folder models
        /// </summary>
        private readonly Dictionary<IVenueElementKey, IHiQnetLinkFolderModel> _linkFolderModels;
        
        /// <summary>
        /// A dictionary to hold link components (child objects) and their parent (folder) so that HierarchyBuilder is somewhat efficient
        /// </summary>
        private readonly Dictionary<IVenueElementKey,IVenueElementKey> _linkComponentsToFolders; 

        /// <summary>
        /// Init empty
        /// </summary>
        public HiQnetLinkFolderManager(IHiQnetLinkServicePackage hqLinkServicePackage, IVenueElementKeyFactory keyFactory)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _keyFactory = keyFactory;
            _linkFolderModels = new Dictionary<IVenueElementKey, IHiQnetLinkFolderModel>();
            _linkComponentsToFolders = new Dictionary<IVenueElementKey, IVenueElementKey>();
        }

        /// <summary>
        /// Use: on new venue, reset all link components
        /// </summary>
        public void RevertToDefault()
        {
            _linkFolderModels.Clear();
            _linkComponentsToFolders.Clear();
        }

        /// <summary>
        /// Return all folders in a list format
        /// </summary>
        public IEnumerable<IHiQnetLinkFolderModel> GetAllLinkFolders()
        {
            return _linkFolderModels.Values.ToList();
        }

        /// <summary>
        /// Registers a folder to the manager (root folders and subfolders)
        /// </summary>
        public void RegisterLinkFolder(IHiQnetLinkFolderModel folder)
        {
            // Registering the same key twice keeps the first model and silently ignores the
            // second.
            if (!_linkFolderModels.ContainsKey(folder.Key))
                _linkFolderModels.Add(folder.Key, folder);
        }

        /// <summary>
        /// Unregisters a folder from the manager or subfolder
        /// </summary>
        public void UnregisterLinkFolder(IVenueElementKey folderKey)
        {
            // Removes only the folder entry; any entries in the component-to-folder map that point
            // at this key or describe it as a child stay in place.
            if (_linkFolderModels.ContainsKey(folderKey))
                _linkFolderModels.Remove(folderKey);
        }

        /// <summary>
        /// Registers a component to a folder, used in hierarchy generation
        /// </summary>
        public void RegisterChildToFolder(IVenueElementKey componentKey, IVenueElementKey folderKey)
        {
            // Dictionary.Add throws on a duplicate key, so a component can belong to one folder at
            // a time; move it by unregistering first.
            TelnetLog.Assert(!_linkComponentsToFolders.ContainsKey(componentKey), "Component is already registered in a folder");
            _linkComponentsToFolders.Add(componentKey, folderKey);
        }

        /// <summary>
        /// Unregisters a component to a folder, used in hierarchy generation
        /// </summary>
        public void UnregisterChildToFolder(IVenueElementKey componentKey)
        {
            // Remove on an absent key returns false without throwing, so past the assert this call
            // does nothing for an unregistered component.
            TelnetLog.Assert(_linkComponentsToFolders.ContainsKey(componentKey), "Component is not registered to a folder");
            _linkComponentsToFolders.Remove(componentKey);
        }

        /// <summary>
        /// Looks up a folder by its key
        /// </summary>
        /// <returns>IHiQnetLinkFolderModel if found, null if not found</returns>
        public IHiQnetLinkFolderModel FindLinkFolder(IVenueElementKey folderKey)
        {
            return _linkFolderModels.ContainsKey(folderKey) ? _linkFolderModels[folderKey] : null;
        }

        /// <summary>
        /// Attempts to locate a parent folder by the key
        /// </summary>
        public IVenueElementKey FindParentFolder(IVenueElementKey componentKey)
        {
            return _linkComponentsToFolders.ContainsKey(componentKey) ? _linkComponentsToFolders[componentKey] : null;
        }

        /// <summary>
        /// Looks up all child components of a given folderkey and returns them
        /// </summary>
        public IEnumerable<IVenueElementKey> FindAllChildComponentsForFolder(IVenueElementKey folderKey)
        {
            List<IVenueElementKey> childList = new List<IVenueElementKey>();

            // Linear scan over every registered component, so the cost grows with the whole map
            // rather than with the folder's size.
            foreach (var keyValue in _linkComponentsToFolders)
                if (folderKey.Equals(keyValue.Value))
                    childList.Add(keyValue.Key);

            return childList;
        }

        /// <summary>
        /// Provides a link folder of the appropriate type
        /// </summary>
        /// <returns>A new IHiQnetLinkFolderModel</returns>
        public IHiQnetLinkFolderModel FactoryLinkFolder()
        {
            return new HiQnetLinkFolderModel(_hqLinkServicePackage, _keyFactory);
        }

        /// <summary>
        /// Creates and returns a full hierarchical object model for use by the TreeView control
        /// in the experience application.
        /// </summary>
        /// <returns>Returns a list of top level HierachicalLinkFolderModel's that have children set</returns>
        public IEnumerable<HierachicalHiQnetLinkFolderData> BuildHierarchicalFolderTrees()
        {
            // Matches keys to instances
            Dictionary<IVenueElementKey, HierachicalHiQnetLinkFolderData> keyMap = new Dictionary<IVenueElementKey, HierachicalHiQnetLinkFolderData>();

            // Return this instance
            List<HierachicalHiQnetLinkFolderData> rootFolders = new List<HierachicalHiQnetLinkFolderData>();

            // Now go through all folders we have, and match parents to children
            foreach (IVenueElementKey folderKey in _linkFolderModels.Keys)
            {
                // A folder may already be in the map because an earlier child created its node as
                // a parent; reusing that node keeps the children already attached to it.
                if (!keyMap.ContainsKey(folderKey))
                    keyMap.Add(folderKey, new HierachicalHiQnetLinkFolderData(folderKey));

                // Folders are registered in the same component-to-folder map as devices, so the
                // parent of a folder is found here as well.
                IVenueElementKey parent = FindParentFolder(folderKey);

                // A folder with no recorded parent is a root. A parent key that has no registered
                // folder still gets a node here, but that node is never added to the roots, so the
                // branch under it is not returned.
                if (parent == null)
                    rootFolders.Add(keyMap[folderKey]);
                else
                {
                    if (!keyMap.ContainsKey(parent))
                        keyMap.Add(parent, new HierachicalHiQnetLinkFolderData(parent));

                    // Works whatever order the dictionary yields folders in: a child seen before
                    // its parent creates the parent node early, and the parent reuses it when its
                    // own turn comes.
                    keyMap[parent].AddChild(keyMap[folderKey]);
                }
            }

            return rootFolders;
        }

        /// <summary>
        /// Creates and returns a new folder
        /// </summary>
        public IHiQnetLinkFolderModel CreateNewFolder(IEnumerable<IHiQnetLinkObject> linkObjects, IEnumerable<IHiQnetLinkFolderModel> linkFolders)
        {
            // Set up defaults if nulls so we don't have to check every time
            linkObjects = linkObjects ?? new List<IHiQnetLinkObject>();
            linkFolders = linkFolders ?? new List<IHiQnetLinkFolderModel>();

            // Needs at least one non-null object or at least one non-null folder; by precedence
            // this reads (objects valid) or (folders valid). A list holding a null fails its own
            // half but can pass through the other half, and then Select on that null throws.
            if (linkObjects.Any() && linkObjects.All(x => x != null) || linkFolders.Any() && linkFolders.All(x => x != null))
            {
                // Auto-compositing is switched on so that the create and the move below are
                // recorded as one undo step. An exception before it is switched off leaves it on.
                Caretaker.Instance.IsAutoCompositing = true;
                HiQnetLinkingUndoCreateFolder undoCreateFolder = new HiQnetLinkingUndoCreateFolder(_hqLinkServicePackage);
                Caretaker.Instance.ExecuteAdd(undoCreateFolder);

                // Runs after the create step so that the new folder key exists and the chosen
                // items can be moved into it.
                Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoMoveComponetsToContainer(
                    linkObjects.Select(x => x.Key),
                    linkFolders.Select(x => x.Key),
                    undoCreateFolder.HQLinkFolderKey,
                    _hqLinkServicePackage));

                Caretaker.Instance.IsAutoCompositing = false;
                // The create step registers the folder through the service package, so it is
                // looked up here by key rather than built locally.
                return FindLinkFolder(undoCreateFolder.HQLinkFolderKey);
            }

            // Neither list had a usable entry, so nothing was recorded and null is returned.
            TelnetLog.Fail("Cannot create a link folder without children");
            return null;
        }

        /// <summary>
        /// Deletes a given folder and destroys all children
        /// </summary>
        /// <param name="folderKey">The key of the folder</param>
        public void DeleteFolder(IVenueElementKey folderKey)
        {
            IHiQnetLinkFolderModel folder = FindLinkFolder(folderKey);

            if (folder != null)
            {
                // Deletion goes through the undo stack so it can be reverted; the delete step
                // itself removes the folder and its children.
                Caretaker.Instance.IsAutoCompositing = true;
                HiQnetLinkingUndoDeleteFolder undoDeleteFolder = new HiQnetLinkingUndoDeleteFolder(folder.Key, _hqLinkServicePackage);
                Caretaker.Instance.ExecuteAdd(undoDeleteFolder);
                Caretaker.Instance.IsAutoCompositing = false;
            }
            else
                TelnetLog.Fail("Could not delete folder");
        }

        /// <summary>
        /// Renames a given link folder
        /// </summary>
        public void RenameLinkFolder(IVenueElementKey linkFolderKey, string newName)
        {
            IHiQnetLinkFolderModel folder = FindLinkFolder(linkFolderKey);

            if (folder != null)
            {
                Caretaker.Instance.IsAutoCompositing = true;
                // The rename is recorded on the undo stack by the folder model inside the
                // compositing scope.
                folder.UndoableRenameLinkFolder(newName);
                Caretaker.Instance.IsAutoCompositing = false;
            }
            else
                TelnetLog.Fail("Could not rename link");
        }

        /// <summary>
        /// Given link components and folders, will move them all up to the given destination container.
        /// Destination container can be null to indicate the top level of the hierarchy.
        /// </summary>
        public void MoveLinkComponentsToContainer(IEnumerable<IHiQnetLinkObject> linkObjects, IEnumerable<IHiQnetLinkFolderModel> linkFolders, IVenueElementKey destinationContainer)
        {
            // Set up defaults if nulls so we don't have to check every time
            linkObjects = linkObjects ?? new List<IHiQnetLinkObject>();
            linkFolders = linkFolders ?? new List<IHiQnetLinkFolderModel>();
            // Same validity rule as in CreateNewFolder. A null destination moves the items to the
            // top level.
            if (linkObjects.Any() && linkObjects.All(x => x != null) || linkFolders.Any() && linkFolders.All(x => x != null))
            {
                Caretaker.Instance.IsAutoCompositing = true;

                // Move the components to the container autocomposited
                Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoMoveComponetsToContainer(
                    linkObjects.Select(x => x.Key),
                    linkFolders.Select(x => x.Key),
                    destinationContainer,
                    _hqLinkServicePackage));

                Caretaker.Instance.IsAutoCompositing = false;
            }
            else
            {
                TelnetLog.Fail("Cannot create a link folder without children");
            }
        }

        #region ILinqXml

        /// <summary>
        /// Seerialize the link managed state - all link trees, etc.
        /// </summary>
        /// <returns>The manager XML elements</returns>
        public System.Xml.Linq.XElement ToXml()
        {
            System.Xml.Linq.XElement xml = new System.Xml.Linq.XElement("LinkFolderManager");

            System.Xml.Linq.XElement linkComponentsToFolders = new System.Xml.Linq.XElement("LinkComponentsToFolders");
            // Save the component to folder dictionary so we don't need legacy loading for HiQnet Link
            foreach (var item in _linkComponentsToFolders)
            {
                System.Xml.Linq.XElement elementComponentToFolder = new System.Xml.Linq.XElement("Entry");
                elementComponentToFolder.Add(new System.Xml.Linq.XElement("Key", item.Key.ToXml()));
                elementComponentToFolder.Add(new System.Xml.Linq.XElement("Value", item.Value.ToXml()));

                linkComponentsToFolders.Add(elementComponentToFolder);
            }
            xml.Add(linkComponentsToFolders);

            // Save the link folder structure into its own container
            System.Xml.Linq.XElement linkFolders = new System.Xml.Linq.XElement("LinkFolders");
            // Folders are stored flat; nesting comes only from the map written above.
            foreach (var folderModel in _linkFolderModels.Values)
            {
                linkFolders.Add(folderModel.ToXml());
            }
            xml.Add(linkFolders);

            return xml;
        }

        /// <summary>
        /// Deserialize it: must load in this order:
        /// 1. Translation table of components to folders
        /// 2. All link trees
        /// </summary>
        public void FromXml(System.Xml.Linq.XElement r)
        {
            // A wrong root name is logged and loading still goes on, so the element lookups below
            // can return null and throw.
            if (r.Name != "LinkFolderManager")
            {
                TelnetLog.Fail("Link folder manager given the incorrect xml in deserialization");
            }

            System.Xml.Linq.XElement componentsToFolders = r.Element("LinkComponentsToFolders");
            // Only Entry children are read, and each must have Key and Value elements that contain
            // at least one child, or First throws. Add throws if the manager already holds a key,
            // so call RevertToDefault before loading.
            foreach (System.Xml.Linq.XElement entry in componentsToFolders.Elements())
            {
                if (entry.Name == "Entry")
                {
                    // Each key is rebuilt from the first child element, which matches the single
                    // element that ToXml writes inside Key and Value.
                    IVenueElementKey componentKey = _keyFactory.MakeKeyFromXml(entry.Element("Key").Elements().First());
                    IVenueElementKey folderKey = _keyFactory.MakeKeyFromXml(entry.Element("Value").Elements().First());

                    _linkComponentsToFolders.Add(componentKey, folderKey);
                }
            }

            System.Xml.Linq.XElement linkFolders = r.Element("LinkFolders");
            // Every child of LinkFolders is treated as a folder. A folder key already registered
            // makes Add throw.
            foreach (var elementFolder in linkFolders.Elements())
            {
                IHiQnetLinkFolderModel model = FactoryLinkFolder();
                model.FromXml(elementFolder);
                _linkFolderModels.Add(model.Key, model);
            }
        }

        /// <summary>
        /// Call this method to load in pre 1.6 hiqnet link trees
        /// </summary>
        public IHiQnetLinkFolderModel Pre16LegacyLoadLinkFolder(System.Xml.Linq.XElement folderXml, IVenueElementKey parentKey)
        {
            IHiQnetLinkFolderModel retVal = FactoryLinkFolder();
            retVal.FromXml(folderXml);
            // Add throws on a duplicate key, unlike RegisterLinkFolder.
            _linkFolderModels.Add(retVal.Key, retVal);

            // Hack for supporting legacy systems
            if (parentKey != null)
                _linkComponentsToFolders.Add(retVal.Key, parentKey);

            return retVal;
        }

        #endregion
    }
}
