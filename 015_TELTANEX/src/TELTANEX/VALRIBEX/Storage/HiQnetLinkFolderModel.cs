/*
 * Models a named folder of link components, identified by a venue element key that is minted on
 * construction or replaced when loading. The folder keeps no child list of its own: adding,
 * removing, testing and listing children all go through the folder manager in the service package,
 * keyed by this folder's Key. A rename is wrapped in an undo command rather than applied directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTANEX.VALRIBEX.Storage.Linking.Undo;

using Foundation;
using Foundation.Interfaces;

using System.Xml.Linq;
using Utilities;


namespace TELTANEX.VALRIBEX.Storage
{
    public class HiQnetLinkFolderModel : IHiQnetLinkFolderModel
    {
        /// <summary>
        /// Name of the root element that ToXml writes; FromXml only accepts an element with this
        /// name.
        /// </summary>
        public const string XML_NAME = "LinkFolderXML";

        private IHiQnetLinkServicePackage _hqLinkServicePackage;

        private IVenueElementKeyFactory _keyFactory;

        public HiQnetLinkFolderModel(IHiQnetLinkServicePackage hqLinkServicePackage, IVenueElementKeyFactory keyFactory)
        {
            _hqLinkServicePackage = hqLinkServicePackage;

            _keyFactory = keyFactory;
            // Every new folder gets a fresh HiQnetLink folder key here; FromXml later overwrites
            // it when a saved folder is loaded.
            Key = _keyFactory.MakeNewKey(VenueElementKeyType.HiQnetLinkFolder);

            Name = "New Link Group";
        }

        public IVenueElementKey Key { get; private set; }

        public string Name { get; set; }

        public void AddChildComponent(IVenueElementKey componentKey)
        {
            // Membership is stored only in the folder manager's child-to-folder map, under this
            // folder's Key.
            _hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(componentKey, Key);
        }

        public void RemoveChildComponent(IVenueElementKey componentKey)
        {
            // The membership check keeps a child of another folder from being unregistered through
            // this folder; a miss is logged and the call does nothing.
            if (! ContainsChildComponent(componentKey))
            {
                TelnetLog.Fail("Tried to remove component from folder which does not contain the component");
                return;
            }
            _hqLinkServicePackage.HQLinkFolderManager.UnregisterChildToFolder(componentKey);
        }

        public bool ContainsChildComponent(IVenueElementKey componentKey)
        {
            // True only when the manager names this folder's Key as the component's parent; a
            // component in no folder or in another folder gives false.
            return Key.Equals(_hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(componentKey));
        }

        public IEnumerable<IVenueElementKey> GetAllChildComponents()
        {
            return _hqLinkServicePackage.HQLinkFolderManager.FindAllChildComponentsForFolder(Key);
        }

        /// <summary>
        /// Writes a Name element and a Key element that wraps the key's own XML; children are not
        /// written, because the manager holds them.
        /// </summary>
        public XElement ToXml()
        {
            XElement folderXML = new XElement(XML_NAME);

            folderXML.Add(new XElement("Name", Name));

            XElement keyContainer = new XElement("Key");
            keyContainer.Add(Key.ToXml());
            folderXML.Add(keyContainer);

            return folderXML;
        }

        public void FromXml(XElement r)
        {
            if (r.Name == XML_NAME)
            {
                Name = r.Element("Name").Value;
                
                // The key is rebuilt from the first child of the Key element, which is the layout
                // ToXml writes.
                Key = _keyFactory.MakeKeyFromXml(r.Element("Key").Elements().First());
            }
            else
            {
                TelnetLog.Fail("Could not deserialize folder as we don't have the right xml.");
            }
        }

        public void UndoableRenameLinkFolder(string newName)
        {
            // Old and new names are both captured, so the command can restore the old name.
            Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoFolderChangeName(Key, Name, newName, _hqLinkServicePackage));
        }
    }
}
