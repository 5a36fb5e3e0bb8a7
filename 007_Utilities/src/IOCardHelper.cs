using Foundation;

namespace Utilities
{
    /// <summary>
    /// Reads the audio card info a device reports: one byte per card slot, slot A in the most
    /// significant byte, 0 for an empty slot.
    /// </summary>
    public static class IOCardHelper
    {
        /// <summary>
        /// The card type byte of each slot, slot A first; none for a device class without card
        /// slots.
        /// </summary>
        public static byte[] GetCardBytes(ushort classID, uint cardInfo)
        {
            if (!RALRAREXNodeIDHelpers.SupportsCards(classID))
            {
                return new byte[0];
            }
            return new[] { (byte)(cardInfo >> 24), (byte)(cardInfo >> 16), (byte)(cardInfo >> 8), (byte)cardInfo };
        }
    }
}
