namespace Foundation
{
    // Acceptable action types for preset recalls
    public enum PresetRecallActions : byte
    {
        /// <summary>
        /// Stored as a byte; the order sets each value, so append new members at the end.
        /// </summary>
        ParameterPresetRecall,
        Subscription,
        Scene,
        Snapshot,
        DevicePresetRecall,
        VenuePresetRecall
    }
}
