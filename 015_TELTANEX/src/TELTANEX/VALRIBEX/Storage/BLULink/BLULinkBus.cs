namespace TELTANEX.VALRIBEX.Storage.BLULink
{
    /// <summary>
    /// A bus of the BLU link network that a channel arrangement belongs to.
    /// </summary>
    internal class BLULinkBus
    {
    }
}
