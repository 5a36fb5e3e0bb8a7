/*
 * Holds formatting preferences for HiQnet strings: serial or not, hex display, byte prefix and
 * separator, value placeholder, and source address.
 */
namespace Foundation.Interfaces
{
    public interface IHiQnetStringPreferences
    {
        bool SerialConnection { get; set; }
        bool DisplayMessageInHex { get; set; }

        string BytePrefix { get; set; }
        string ByteSeparator { get; set; }
        bool ValuePlaceholder { get; set; }

        ushort SourceAddress { get; set; }
    }
}
