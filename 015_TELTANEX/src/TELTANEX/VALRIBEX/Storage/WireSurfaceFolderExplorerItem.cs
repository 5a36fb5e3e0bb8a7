using System.Collections.Generic;
using System.Windows.Input;
using Foundation;
using Foundation.Interfaces;
using Storage.Explorer;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Folder of the objects on one wire surface: those of its sub-configuration (none for the top
    /// surface) grouped by type, and its sub-configurations as items of their own. Double-click
    /// opens the surface.
    /// </summary>
    public abstract class WireSurfaceFolderExplorerItem : SoundWebObjectFolderExplorerItem, IDoubleClickAction
    {
        protected WireSurfaceFolderExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent, IWindowGovernor windowGovernor,
                                                IPreferences preferences, IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
            : base(data, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
        }

        protected abstract IWireSurfaceScreenKey ScreenKey { get; }

        protected abstract ITreeViewItem MakeSubConfigurationExplorerItem(Object obj);

        protected override void AddChildObjects(Object obj)
        {
            var subConfig = _data is ISubConfigurationExplorerItemData ? ((ISubConfigurationExplorerItemData)_data).SubConfig : null;
            var groups = new Dictionary<string, SoundwebObjectType>();
            foreach (Object o in obj.Objects.AddressOrderedCollection)
            {
                var item = o as ISoundwebLondonObject;
                if (item == null || item.Subconfiguration != subConfig)
                {
                    continue;
                }

                if (item is ISubConfiguration)
                {
                    Children.Add(MakeSubConfigurationExplorerItem(o));
                }
                else
                {
                    AddToTypeGroup(o, item, groups);
                }
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            var key = ScreenKey;
            if (key != null)
            {
                WPFDeviceScreenManager.FindOrCreateAndThenShowScreen(key);
            }
        }

        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }
    }
}
