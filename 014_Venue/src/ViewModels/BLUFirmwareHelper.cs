using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// Reads what a device found on the network reports about its CM1 card.
    /// </summary>
    public static class BLUFirmwareHelper
    {
        /// <summary>
        /// The CM1 software version ("major.minor.build") from the version string the device
        /// reports ("major.minor.build.rate", big-endian UTF-16), and the card's sample rate from
        /// its last field: NONE for a rate other than 48 or 96. Without such a string the version
        /// is null and the rate NONE.
        /// </summary>
        public static string GetCM1Version(IDetectedNode node, out SampleRate sampleRate)
        {
            sampleRate = SampleRate.NONE;
            var attribute = node.GetAttribute((ushort)Explorer.BLU_CUSTOM_ATTRIBUTES.BLU_CM1_SOFTWARE_VERSION_STRING);
            if (attribute == null)
                return null;
            var bytes = attribute.Val as byte[];
            var text = bytes != null ? Encoding.BigEndianUnicode.GetString(bytes) : attribute.Val as string;
            if (text == null)
                return null;
            var fields = text.TrimEnd('\0').Split('.');
            if (fields.Length != 4)
                return null;
            if (fields[3] == "48")
                sampleRate = SampleRate.SR_48;
            else if (fields[3] == "96")
                sampleRate = SampleRate.SR_96;
            return string.Join(".", fields, 0, 3);
        }
    }
}
