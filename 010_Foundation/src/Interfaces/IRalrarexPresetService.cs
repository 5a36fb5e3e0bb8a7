using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    using System;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Service for handling keys, subscriptions and notifications related
    /// to changes in Presets
    /// </summary>
    public interface IRalrarexPresetService
    {
        #region General preset tracker methods

        /// <summary>
        /// Generates a key from the preset XML. 
        /// </summary>
        /// <param name="data">XML containing a preset key</param>
        /// <returns>An IRalrarexPresetKey</returns>
        IRalrarexPresetKey GenerateKeyFromXML(XElement data);

        /// <summary>
        /// Generates a key from the preset XML. 
        /// </summary>
        /// <param name="r">XmlTextReader containing a preset key</param>
        /// <returns>An IRalrarexPresetKey</returns>
        IRalrarexPresetKey GenerateKeyFromLegacyXML(XmlTextReader r);

        /// <summary>
        /// Generates a key from a format string. 
        /// </summary>
        /// <param name="key">a string containing a preset key</param>
        /// <returns>An IRalrarexPresetKey</returns>
        IRalrarexPresetKey GenerateKeyFromString(string key);

        /// <summary>
        /// Subscribes to changes in a preset group
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        /// <param name="keyInterestedIn">The key of the preset group you are interested in</param>
        void Subscribe(IHandlePresetUpdates handler, IRalrarexPresetKey keyInterestedIn);

        /// <summary>
        /// Unsubscribes from changes in a preset group
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        /// <param name="keyNoLongerInterestedIn">The key of a preset group you are no longer interested in</param>
        void Unsubscribe(IHandlePresetUpdates handler, IRalrarexPresetKey keyNoLongerInterestedIn);

        /// <summary>
        /// Subscribes to changes to a preset group name
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        /// <param name="groupKeyInterestedIn">The key of the preset group you are interested in</param>
        void Subscribe(IHandleSoundwebPresetGroupNameChanges handler, IRalrarexPresetKey groupKeyInterestedIn);

        /// <summary>
        /// Unsubscribes from changes to a preset group name
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        /// <param name="groupKeyNoLongerInterestedIn">The key of a preset group you are no longer interested in</param>
        void Unsubscribe(IHandleSoundwebPresetGroupNameChanges handler, IRalrarexPresetKey groupKeyNoLongerInterestedIn);

        /// <summary>
        /// Subscribes to changes in any preset
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        void Subscribe(IHandleGeneralPresetEvents handler);

        /// <summary>
        /// Unsubscribes from changes to any preset
        /// </summary>
        /// <param name="handler">A VM handling preset group changes</param>
        void Unsubscribe(IHandleGeneralPresetEvents handler);

        /// <summary>
        /// Subscribes to every parameter preset change, with no key filter.
        /// </summary>
        void Subscribe(IHandledAllParameterPresetChangedEvents handler);
        /// <summary>
        /// Handlers should unsubscribe on teardown so the service does not keep them alive.
        /// </summary>
        void Unsubscribe(IHandledAllParameterPresetChangedEvents handler);

        /// <summary>
        /// Writes the presets to an XML element
        /// </summary>
        XElement GetPresetsXML();

        /// <summary>
        /// Loads an XML element into the preset service
        /// </summary>
        /// <param name="presetsXML">The presets XML element</param>
        void LoadPresetsFromXML(XElement presetsXML);

        /// <summary>
        /// Recalls the preset that the key identifies.
        /// </summary>
        void RecallPreset(IRalrarexPresetKey key);

        /// <summary>
        /// Gives the index for a key; check the implementation to see what a missing key returns.
        /// </summary>
        int PresetIndexForKey(IRalrarexPresetKey key);
        /// <summary>
        /// Finds the field for one state variable in one preset column.
        /// </summary>
        IPresetFieldModel FindPresetField(IRalrarexPresetKey columnKey, IVenueElementKey svKey);
        /// <summary>
        /// Returns the preset column for a key.
        /// </summary>
        IPresetConfigurationColumn FindPresetForKey(IRalrarexPresetKey key);

        /// <summary>
        /// True if the state variable is stored in at least one preset.
        /// </summary>
        bool SVInAnyPreset(IDeviceStateVariable sv);

        /// <summary>
        /// IsOnline and IsReadonly are read-only flags for the service's current mode.
        /// </summary>
        bool IsOnline { get; }
        bool IsReadonly { get; }

        /// <summary>
        /// With no keys this opens the preset view with no group preselected.
        /// </summary>
        void ActivatePresetVM();
        /// <summary>
        /// Opens the preset view on one group.
        /// </summary>
        void ActivatePresetVM(IRalrarexPresetKey groupKey);
        /// <summary>
        /// Opens the preset view on a group with one column selected.
        /// </summary>
        void ActivatePresetVM(IRalrarexPresetKey groupKey, IRalrarexPresetKey columnKey);
        /// <summary>
        /// Looks up a function state variable by a preset key together with a block key.
        /// </summary>
        IFunctionStateVariable FindPresetSV(IRalrarexPresetKey ralrarexPresetKey, IRalrarexPresetKey ralrarexBlockKey);
        IPresetConfigurationBlock FindPresetBlock(IRalrarexPresetKey blockKey);
        /// <summary>
        /// The tuple gives the block and the column for a single integer id.
        /// </summary>
        Tuple<IPresetConfigurationBlock, IPresetConfigurationColumn> FindGroupAndColumnFromId(int id);

        /// <summary>
        /// Governs whether configuration parameter presets are shown.
        /// </summary>
        bool CanShowConfigParameterPresets { get; }

        /// <summary>
        /// oldName defaults to an empty string, so callers may leave out the old name.
        /// </summary>
        void NotifySubscribersOfPresetGroupNameChange(IRalrarexPresetKey groupKey, string newName, string oldName = "");
        /// <summary>
        /// Tells general subscribers about newly created preset columns.
        /// </summary>
        void NotifySubscribersOfNewPresets(List<IPresetConfigurationColumn> newPresets);
        /// <summary>
        /// Each tuple holds a preset key, a group name and a preset name, in that order.
        /// </summary>
        List<Tuple<IRalrarexPresetKey, string, string>> PresetKeyGroupnamePresetnameTriplets { get; }

        /// <summary>
        /// True if any state variable under this node appears in a preset.
        /// </summary>
        bool NodeHasSVsInAnyPreset(IVenueElementKey nodeKey);

        #endregion General preset tracker methods
    }
}
