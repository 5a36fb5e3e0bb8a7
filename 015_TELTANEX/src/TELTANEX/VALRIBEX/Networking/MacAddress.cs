using System;
using System.Linq;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// Text forms of an Ethernet (MAC) address: two upper-case hex digits a byte, joined by a
    /// separator.
    /// </summary>
    public static class MacAddress
    {
        /// <summary>
        /// The form the operating system shows, e.g. "00-1C-AB-12-34-56".
        /// </summary>
        public static string ToString(byte[] macAddress)
        {
            return FormatMacAddress(macAddress, '-');
        }

        /// <summary>
        /// Every byte given is written; a null address gives an empty string.
        /// </summary>
        public static string FormatMacAddress(byte[] macAddress, char separator)
        {
            if (macAddress == null)
            {
                return string.Empty;
            }
            return string.Join(separator.ToString(), macAddress.Select(b => b.ToString("X2")));
        }
    }
}
