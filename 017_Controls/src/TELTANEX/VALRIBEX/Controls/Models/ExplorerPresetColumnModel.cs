/*
 * Two thin ExplorerPresetModel subclasses that differ only in their constructors. The column model
 * passes both a ralrarex key and a group key, while the group model passes null for the ralrarex
 * key. Both default the parent name to "Parameter Presets".
 */
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.Models
{
    public class ExplorerPresetColumnModel : ExplorerPresetModel
    {
        public ExplorerPresetColumnModel(string name, IRalrarexPresetKey ralrarexKey, IRalrarexPresetKey groupKey, string parentName = "Parameter Presets")
            : base(name, ralrarexKey, groupKey, parentName)
        {
        }
    }

    public class ExplorerPresetGroupModel : ExplorerPresetModel
    {
        public ExplorerPresetGroupModel(string name, IRalrarexPresetKey groupKey, string parentName = "Parameter Presets")
            : base(name, null, groupKey, parentName)
        {
        }
    }
}
