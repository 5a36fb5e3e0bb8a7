namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// Venue presets: the venue's recall collection, and recalling one of them.
    /// </summary>
    public interface IVenuePresetRecall
    {
        MasterVenueRecallCollection GetVenuePresetCollection();
        void Initialize();
        void RecallVenuePreset(ushort presetIndex);
        /// <summary>
        /// The names of the venue presets, in recall order.
        /// </summary>
        string[] GetVenuePresets();
    }
}
