using System;
using System.Collections.Generic;
using Foundation.Interfaces;
using Storage.Explorer;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Folder of a device's Soundweb London objects, one group per object type.
    /// </summary>
    public class SoundWebObjectFolderExplorerItem : ObjectExplorerItem
    {
        public SoundWebObjectFolderExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent, IWindowGovernor windowGovernor,
                                                IPreferences preferences, IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
            : base(data, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
        }

        protected override bool CheckForFilteredChildren
        {
            get { return true; }
        }

        protected override void AddChildObjects(Object obj)
        {
            var groups = new Dictionary<string, SoundwebObjectType>();
            foreach (Object o in obj.Objects.AddressOrderedCollection)
            {
                var item = o as ISoundwebLondonObject;
                if (item != null)
                {
                    AddToTypeGroup(o, item, groups);
                }
            }
        }

        /// <summary>
        /// Puts the object under the group of its type, making the group when it is the first.
        /// </summary>
        protected void AddToTypeGroup(Object o, ISoundwebLondonObject item, Dictionary<string, SoundwebObjectType> groups)
        {
            string type = GetItemType(item) ?? string.Empty;
            SoundwebObjectType group;
            if (!groups.TryGetValue(type, out group))
            {
                group = new SoundwebObjectType(type, this, _stateMachine);
                groups.Add(type, group);
                Children.Add(group);
            }

            group.Children.Add(new SoundWebLondonObjectExplorerItem(new ObjectExplorerItemData(o), this, _sessionChanged,
                                                                    _windowGovernor, _preferences, _stateMachine, _deviceWindowHelper));
        }

        /// <summary>
        /// The label of the group an object goes under: its processing object type.
        /// </summary>
        protected virtual String GetItemType(ISoundwebLondonObject item)
        {
            return item.ProcessingObjectType;
        }
    }
}
