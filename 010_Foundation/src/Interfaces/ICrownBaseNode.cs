namespace Foundation.Interfaces
{
    /// <summary>
    /// A Crown node with presets, BLU link and device-file load and save.
    /// </summary>
    public interface ICrownBaseNode : INode, ISupportLoadSaveDeviceFile, ISupportBLULink, IParameterDatabaseDebug
    {
        bool SpeakerTuningProtectionEnabled { get; set; }
        bool HasPresets { get; }
        ushort[] GetPresetNameIDs();
        IDeviceStateVariable GetLastPresetSV();
        /// <summary>
        /// Maps a preset-name id to a preset number.
        /// </summary>
        ushort PresetNameIDToPresetNr(ushort anID);
        void RecallPreset(ushort presetNr);
        IDeviceStateVariable GetPresetNameSV(ushort presetNumber);
        /// <summary>
        /// The names of the properties the node hides in the property editor at present.
        /// </summary>
        System.Collections.ArrayList DynamicHiddenProperties { get; }
    }
}
