namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// Flags of a HiQnet message.
    /// </summary>
    [System.Flags]
    public enum FLAGS : ushort
    {
        /// <summary>The message is resent until the receiver acknowledges it.</summary>
        IQMSGFLAG_GUARANTEED = 0x0001,
    }
}
