/*
 * Declares the contract for one preset block: its name, ID and key, the device state variables
 * grouped into it, and an ordered read-only list of preset columns. Columns can be appended,
 * inserted at a position, looked up by key or by column number, and removed. Several mutators also
 * come in a variant named WithoutCreatingUndo. The block exposes its preset state variable, its
 * selected column and its grid view model.
 */
using Foundation.Interfaces;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation
{
    public interface IPresetConfigurationBlock : IPresetConfigSelectable
    {
        string PresetBlockName { get; }
        void SetBlockNameWithoutCreatingUndo(string value);
        ushort ID { get; }
        IRalrarexPresetKey Key { get; }
        void AddSVsToGroup(List<IDeviceStateVariable> svList);
        bool IsSVPresentInBlock(IDeviceStateVariable sv);
        bool HasPresetColumns { get; }
        bool PresetColumnNameIsUniqueAndValid(string newName);
        System.Collections.ObjectModel.ReadOnlyCollection<IPresetConfigurationColumn> PresetColumns { get; }
        ushort GetIndexOfColumn(ushort columnNumber);
        IPresetConfigurationColumn GetColumnWithKey(IRalrarexPresetKey key);
        IFunctionStateVariable PresetSV { get; }
        IPresetConfigSelectable SelectedColumn { get; }
        void AddNewPresetColumnWithoutCreatingUndoAction(IRalrarexPresetKey key);
        void InsertNewPresetColumnWithoutCreatingUndoAction(IRalrarexPresetKey key, int position, XElement optionalElemToRestoreFrom = null);
        void RemoveColumnFromBlock(IPresetConfigurationColumn col);
        void RemoveColumnFromBlockWithoutCreatingUndo(IPresetConfigurationColumn col);
        IParameterPresetsGridViewModel TheGrid { get; }
    }
}
