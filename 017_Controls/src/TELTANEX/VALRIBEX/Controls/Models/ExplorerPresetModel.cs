using Caliburn.Micro;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls.Models
{
    /// <summary>
    /// A parameter preset entry of the explorer: its name, its preset and group keys and the name
    /// of the entry it is listed under. Its key is made when it is created and is not saved.
    /// </summary>
    public class ExplorerPresetModel : IExplorerPresetModel
    {
        public ExplorerPresetModel(string name, IRalrarexPresetKey ralrarexKey, IRalrarexPresetKey groupKey, string parentName)
        {
            Name = name;
            RalrarexKey = ralrarexKey;
            GroupKey = groupKey;
            ParentName = parentName;
            Key = IoC.Get<IVenueElementKeyFactory>().MakeNewKey(VenueElementKeyType.NonStorageKey);
        }

        public IVenueElementKey Key { get; private set; }
        public string Name { get; set; }
        public IRalrarexPresetKey GroupKey { get; private set; }
        public IRalrarexPresetKey RalrarexKey { get; set; }
        public string ParentName { get; private set; }
    }
}
