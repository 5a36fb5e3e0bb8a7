namespace Explorer
{
    /// <summary>
    /// Custom attributes a discovered device reports about itself; the explorer labels each by its
    /// name with the underscores turned into spaces.
    /// </summary>
    public enum BLU_CUSTOM_ATTRIBUTES : ushort
    {
        BLU_SOFTWARE_VERSION_STRING,
        AUDIO_CARD_INFO,
        BLU_CM1_SOFTWARE_VERSION_STRING,
        MIC_ARRAY_NECK_SWITCH,
        /// <summary>
        /// The Guid (16 bytes) of the configuration a London device holds; asked for while going online.
        /// </summary>
        CONFIGURATION_MARKER,
    }
}
