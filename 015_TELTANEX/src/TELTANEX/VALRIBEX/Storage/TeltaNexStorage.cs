using Foundation;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The venue's unsaved-changes flag as the storage models set it: setting it marks the venue
    /// changed with the undo caretaker, which clears it when the venue is saved.
    /// </summary>
    public static class TeltaNexStorage
    {
        public static bool IsDirty
        {
            get { return Caretaker.Instance.IsDirty; }
            set
            {
                if (value)
                {
                    Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.VenueConfigChanged);
                }
            }
        }
    }
}
