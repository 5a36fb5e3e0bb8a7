using System;
using System.Globalization;

namespace Utilities
{
    /// <summary>
    /// Writes and reads device (node), object and state variable addresses in hexadecimal
    /// ("0x" followed by the digits) or decimal, as the DisplayAddressesInHex preference says.
    /// Padded hex fills each field to its width: node 4 digits, virtual device 2, object 6.
    /// </summary>
    public static class HexOrDecimalAddressConverter
    {
        private static bool DisplayInHex
        {
            get
            {
                var preferences = TeltaNexApplication.GeneralSettingsPreferences;
                return preferences != null && preferences.DisplayAddressesInHex;
            }
        }

        public static string ConvertNodeAddress(uint address, bool padded)
        {
            return Format(address, 4, padded);
        }

        /// <summary>
        /// Written as "node.vd.object".
        /// </summary>
        public static string ConvertObjectAddress(IQNetAddress address, bool padded)
        {
            return string.Format("{0}.{1}.{2}", Format(address.node, 4, padded), Format(address.vd, 2, padded), Format(address.Obj, 6, padded));
        }

        public static string ConvertSVID(ushort id)
        {
            return Format(id, 4, false);
        }

        /// <summary>
        /// The current and the requested node address from their texts. Item2 is 0 when the
        /// requested text is no valid node address (1 to 65534).
        /// </summary>
        public static Tuple<ushort, ushort> ConvertHiQnetNodeAddressChange(string currentAddress, string newAddress)
        {
            uint current;
            uint requested;
            if (!TryParse(currentAddress, out current) || current > ushort.MaxValue)
            {
                current = 0;
            }
            if (!TryParse(newAddress, out requested) || requested >= ushort.MaxValue)
            {
                requested = 0;
            }
            return Tuple.Create((ushort)current, (ushort)requested);
        }

        private static string Format(uint value, int digits, bool padded)
        {
            if (!DisplayInHex)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            return "0x" + value.ToString(padded ? "X" + digits : "X", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text with a "0x" prefix is read as hex, other text as the preference shows addresses.
        /// </summary>
        private static bool TryParse(string text, out uint value)
        {
            value = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            text = text.Trim();
            bool hex = DisplayInHex;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
                hex = true;
            }
            return uint.TryParse(text, hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }
    }
}
