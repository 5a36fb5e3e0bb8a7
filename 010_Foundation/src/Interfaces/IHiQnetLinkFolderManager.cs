/*
 * Tracks link folders and the components that sit in each folder, all keyed by IVenueElementKey.
 * Folders are registered and unregistered, and children are mapped to a folder and looked up from
 * either side. Higher-level operations create, delete, rename and move folders and links. The
 * manager can also build hierarchical folder trees and read older folder XML, and it carries
 * ILinqXml for serialization.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkFolderManager : IHaveDefaultState, IDependency, ILinqXml
    {
        void RegisterLinkFolder(IHiQnetLinkFolderModel folder);

        void UnregisterLinkFolder(IVenueElementKey folderKey);

        void RegisterChildToFolder(IVenueElementKey componentKey, IVenueElementKey folderKey);

        void UnregisterChildToFolder(IVenueElementKey componentKey);

        IHiQnetLinkFolderModel FindLinkFolder(IVenueElementKey folderKey);

        IVenueElementKey FindParentFolder(IVenueElementKey componentKey);

        IEnumerable<IVenueElementKey> FindAllChildComponentsForFolder(IVenueElementKey folderKey);

        IHiQnetLinkFolderModel FactoryLinkFolder();

        IEnumerable<IHiQnetLinkFolderModel> GetAllLinkFolders();

        /// <summary>
        /// A single destinationContainer key receives both the link objects and the folders that
        /// are passed in.
        /// </summary>
        void MoveLinkComponentsToContainer(IEnumerable<IHiQnetLinkObject> linkObjects, IEnumerable<IHiQnetLinkFolderModel> linkFolders, IVenueElementKey destinationContainer);

        IHiQnetLinkFolderModel CreateNewFolder(IEnumerable<IHiQnetLinkObject> linkObjects, IEnumerable<IHiQnetLinkFolderModel> linkFolders);

        void DeleteFolder(IVenueElementKey folderKey);

        void RenameLinkFolder(IVenueElementKey linkFolderKey, string newName);

        IEnumerable<HierachicalHiQnetLinkFolderData> BuildHierarchicalFolderTrees();

        IHiQnetLinkFolderModel Pre16LegacyLoadLinkFolder(XElement folderXml, IVenueElementKey parentKey);
    }
}
