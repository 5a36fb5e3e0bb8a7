namespace TELTANEX.VALRIBEX.Storage.AVB
{
    /// <summary>
    /// Texts shared by the AVB stream lists.
    /// </summary>
    public static class AvbConstants
    {
        /// <summary>
        /// Shown for a talker signal whose device is not in the venue.
        /// </summary>
        public const string TALKER_SIGNAL_NAME_EMPTY = "Empty";
    }
}
