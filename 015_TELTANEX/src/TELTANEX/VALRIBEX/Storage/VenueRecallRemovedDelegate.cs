namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Raised when the venue recall with this number is removed.
    /// </summary>
    public delegate void VenueRecallRemovedDelegate(ushort uVenueRecall);
}
