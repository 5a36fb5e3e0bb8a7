using System;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// The 12 bytes at the start of a venue file: the number of table-of-contents entries
    /// (Int32), the file version (Single) and a signature (UInt32), little-endian.
    /// </summary>
    public class VenueFileHeader
    {
        public const int Size = 12;

        /// <summary>
        /// Version of the file being loaded, read by the storage classes to pick the layout of
        /// older files. Nothing loads files of this format under an older version, so it stands at
        /// the newest layout they know.
        /// </summary>
        public static float loadingVersion = 16f;

        public VenueFileHeader(int numberOfEntries, float version, uint signature)
        {
            NumberOfEntries = numberOfEntries;
            Version = version;
            Signature = signature;
        }

        public int NumberOfEntries { get; private set; }

        public float Version { get; private set; }

        public uint Signature { get; private set; }

        public byte[] ToByteArray()
        {
            var bytes = new byte[Size];
            Array.Copy(BitConverter.GetBytes(NumberOfEntries), 0, bytes, 0, 4);
            Array.Copy(BitConverter.GetBytes(Version), 0, bytes, 4, 4);
            Array.Copy(BitConverter.GetBytes(Signature), 0, bytes, 8, 4);
            return bytes;
        }

        public static VenueFileHeader FromByteArray(byte[] bytes)
        {
            return new VenueFileHeader(BitConverter.ToInt32(bytes, 0), BitConverter.ToSingle(bytes, 4), BitConverter.ToUInt32(bytes, 8));
        }
    }

    /// <summary>
    /// Header of this program's venue files (version 4). Its loadingVersion is set by the reader
    /// while a file loads and put back to 4 when it closes.
    /// </summary>
    public class PMVenueFileHeader : VenueFileHeader
    {
        public new static float loadingVersion = 4f;

        public PMVenueFileHeader(int numberOfEntries, float version, uint signature)
            : base(numberOfEntries, version, signature)
        {
        }

        public new static PMVenueFileHeader FromByteArray(byte[] bytes)
        {
            var header = VenueFileHeader.FromByteArray(bytes);
            return new PMVenueFileHeader(header.NumberOfEntries, header.Version, header.Signature);
        }
    }

    public static class PMFileHelper
    {
        /// <summary>
        /// Reads the 12-byte header at the stream's current position.
        /// </summary>
        public static PMVenueFileHeader ReadVenueFileHeader(FileStream fs)
        {
            var bytes = new byte[VenueFileHeader.Size];
            fs.Read(bytes, 0, bytes.Length);
            return PMVenueFileHeader.FromByteArray(bytes);
        }
    }
}
