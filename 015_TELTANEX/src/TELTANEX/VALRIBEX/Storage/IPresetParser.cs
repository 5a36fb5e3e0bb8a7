namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Called for every state variable of a preset, with the object holding it and the amplifier
    /// channel it belongs to.
    /// </summary>
    public delegate void PresetTraverseDelegate(Object obj, StateVariable sv, byte channel);

    /// <summary>
    /// An amplifier whose presets the program reads, stores and sends: it loads a preset file into
    /// a slot, recalls it, walks its values and tells how each value is processed.
    /// </summary>
    public interface IPresetParser
    {
        void PresetFromFile(string file, int presetIndex);
        void RecallPresetFromPM(int presetIndex);
        void PMPresets_Traverse(PresetTraverseDelegate callback);
        ProcessingType PMPresets_ProcessingType(Object obj, StateVariable sv);
        bool PresetIsLocked(ushort presetNumber);

        /// <summary>
        /// The names of the amplifier's preset slots, the current (recalled) slot, and storing the
        /// amplifier's state into a slot under a name, with the slot's colour.
        /// </summary>
        string[] GetPresetNames();
        ushort CurrentPresetNumber { get; }
        void StorePreset(int presetNumber, string presetName);
        void UpdateColorFromPM(ushort slot, byte color);
        bool SpeakerTuningProtectionEnabled { get; set; }

        /// <summary>
        /// Called before and after the channel presets of one amplifier are sent.
        /// </summary>
        void PMPresets_PreSendPreset();
        void PMPresets_PostSendPreset();
    }
}
