/*
 * Declares the preset configuration window's view model, which clears and initializes presets,
 * builds a new group from device state variables, adds columns to a block and exposes the groups
 * read-only.
 */
using Foundation.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Foundation
{
    public interface IPresetConfigurationViewModel : IDontKnowMyRemote, IWindowViewModel, IHaveDockingPrecedence, IHavePresetsXMLWriters, IDoPresetXMLReadWrites
    {
        void ClearPresets();
        void InitializePresets();
        void NewGroupRequested(List<IDeviceStateVariable> svs);
        void AddPresetColumnForGivenBlock(IPresetConfigurationBlock block);
        ReadOnlyCollection<IPresetConfigurationBlock> PresetGroups { get; }
        void ChangeSelectedPresetIndexWithoutCreatingUndo(int index);
    }
}
