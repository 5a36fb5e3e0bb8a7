/*
 * Builds explorer tree items for parameter presets: each call wraps a new preset model in its
 * explorer item view model under the given parent. The root key is made once in the constructor
 * and returned unchanged by RootKey.
 */
using Foundation.Interfaces;

using Explorer.ViewModels;

using TELTANEX.VALRIBEX.Controls.Models;
using System;

namespace PMShell
{
    public class PresetExplorerItemFactory : IPresetExplorerItemFactory
    {
        private IVenueElementKey _rootKey;
        private readonly IStateMachine _stateMachine;

        public PresetExplorerItemFactory(IVenueElementKeyFactory keyFactory, IStateMachine stateMachine)
        {
            if (null == keyFactory || null == stateMachine) throw new ArgumentNullException("PresetExplorerItemFactory constructor");
            // The key is of the root list filter systems type and is not reassigned for the
            // factory's lifetime.
            _rootKey = keyFactory.MakeNewKey(VenueElementKeyType.RootListFilterSystemsItem);
            _stateMachine = stateMachine;
        }

        public IVenueElementKey RootKey { get { return _rootKey; } }

        public IVenueExplorerItem CreateNewPresetGroupItem(string presetName, IRalrarexPresetKey groupKey, IVenueExplorerItem parent, IExplorer explorer)
        {
            // Every group model gets the fixed label "Parameter Presets".
            ExplorerPresetGroupModel model = new ExplorerPresetGroupModel(presetName, groupKey, "Parameter Presets");
            PresetGroupExplorerItem viewModel = new PresetGroupExplorerItem(model, parent, explorer);
            return viewModel;
        }

        public IVenueExplorerItem CreateNewPresetColumnItem(string presetName, IRalrarexPresetKey groupKey, IVenueExplorerItem parent, IRalrarexPresetKey ralraRexKey, IExplorer explorer)
        {
            // The parent's display name goes into the column model, so parent must not be null
            // here.
            ExplorerPresetColumnModel model = new ExplorerPresetColumnModel(presetName, ralraRexKey, groupKey, parent.DisplayName);
            // The same preset key is given to both the model and the view model.
            PresetColumnExplorerItem viewModel = new PresetColumnExplorerItem(model, parent, explorer, ralraRexKey);
            return viewModel;
        }
    }
}
