using System.Collections.Generic;
using System.Linq;
using Explorer.ViewModels;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// Fills the explorer's presets tree from the venue's recall collection: under the presets root,
    /// one item per parameter preset group, holding the group's presets that venue presets recall.
    /// The groups are built again when a venue file has loaded.
    /// </summary>
    public class PresetExplorerItemManager : IDependency
    {
        private readonly IExplorer _explorer;
        private readonly IPresetExplorerItemFactory _itemFactory;
        private readonly IVenuePresetRecall _venueRecall;
        private readonly PresetsRootExplorerItem _root;

        public PresetExplorerItemManager(IExplorer explorer, IPresetExplorerItemFactory itemFactory, IVenuePresetRecall venueRecall,
                                         IFileLoadNotifier fileLoadNotifier)
        {
            _explorer = explorer;
            _itemFactory = itemFactory;
            _venueRecall = venueRecall;

            _root = new PresetsRootExplorerItem(_itemFactory.RootKey);
            _explorer.AddItemToStore(_root, TreeItemType.Preset, false, false);

            fileLoadNotifier.Subscribe(Populate, int.MaxValue);
        }

        /// <summary>
        /// Replaces the root's groups with those of the recall collection. A preset chosen for
        /// several venue presets is listed once; a group's "None" choices (no key) are not listed.
        /// </summary>
        private void Populate()
        {
            foreach (var oldGroup in _root.Children.OfType<IPresetGroupExplorerItem>().ToList())
            {
                _explorer.RemoveItemFromStore(oldGroup, TreeItemType.Preset, false, true);
                foreach (var column in oldGroup.Children.OfType<IPresetColumnExplorerItem>().ToList())
                {
                    column.CleanUp();
                }
                oldGroup.CleanUp();
            }

            foreach (KeyValuePair<string, List<ParameterPresetData>> group in _venueRecall.GetVenuePresetCollection().ParameterPresetStore)
            {
                // The recall collection keeps groups by name only, so the items carry no group key.
                var groupItem = _itemFactory.CreateNewPresetGroupItem(group.Key, null, _root, _explorer);
                var listed = new List<IRalrarexPresetKey>();
                foreach (var preset in group.Value.Where(p => p.PresetKey != null))
                {
                    if (!listed.Any(key => key.Equals(preset.PresetKey)))
                    {
                        listed.Add(preset.PresetKey);
                        groupItem.Children.Add(_itemFactory.CreateNewPresetColumnItem(preset.PresetName, null, groupItem, preset.PresetKey, _explorer));
                    }
                }
                _explorer.AddItemToStore(groupItem, TreeItemType.Preset, false, true);
            }
        }
    }
}
