/*
 * Declares one preset column: a titled, keyed entry with an ID, a column number and its parent
 * group key. It lists its included preset fields, can recall its preset values, and round-trips
 * through GenerateXML and RestoreFromXml. Because it is IDisposable, whoever removes a column owns
 * its disposal.
 */
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation
{
    public interface IPresetConfigurationColumn : IPresetConfigSelectable, IAcceptSetToDefaultAndCurrentCommands, IDisposable
    {
        void RecallPresetValues();
        IFunctionStateVariable PresetSV { get; }

        string Title { get; set; }
        void ChangePresetTitleWithoutCreatingUndo(string value);
        bool HasIncludedParameters { get; }
        IEnumerable<IPresetFieldModel> IncludedPresetFields { get; }
        XElement GenerateXML();
        void RestoreFromXml(XElement xElement);
        IRalrarexPresetKey Key { get; }
        ushort ID { get; }
        int ColumnNumber { get; }
        IRalrarexPresetKey ParentGroupKey { get; }
    }
}
