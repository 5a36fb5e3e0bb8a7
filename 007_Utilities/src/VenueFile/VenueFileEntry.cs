using System;
using System.IO;
using System.Security.Cryptography;

namespace Utilities
{
    /// <summary>
    /// One record of the venue file's table of contents: 33 bytes, the entry type (1 byte), the
    /// offset of its compressed data (8), the compressed size (8) and the MD5 hash of the
    /// uncompressed data (16), little-endian.
    /// </summary>
    public class VenueFileEntry
    {
        public const int Size = 33;

        public VenueFileEntry(EntryType type)
        {
            Type = type;
            Hash = new byte[16];
        }

        public EntryType Type { get; set; }

        public long DataIndex { get; set; }

        public long DataSize { get; set; }

        public byte[] Hash { get; private set; }

        /// <summary>
        /// Hashes the whole stream (its length, not its position).
        /// </summary>
        public void CalculateHash(MemoryStream stream)
        {
            using (var md5 = MD5.Create())
            {
                Hash = md5.ComputeHash(stream.ToArray());
            }
        }

        public byte[] ToByteArray()
        {
            var bytes = new byte[Size];
            bytes[0] = (byte)Type;
            Array.Copy(BitConverter.GetBytes(DataIndex), 0, bytes, 1, 8);
            Array.Copy(BitConverter.GetBytes(DataSize), 0, bytes, 9, 8);
            Array.Copy(Hash, 0, bytes, 17, 16);
            return bytes;
        }

        public static VenueFileEntry FromByteArray(byte[] bytes)
        {
            var entry = new VenueFileEntry((EntryType)bytes[0])
            {
                DataIndex = BitConverter.ToInt64(bytes, 1),
                DataSize = BitConverter.ToInt64(bytes, 9)
            };
            Array.Copy(bytes, 17, entry.Hash, 0, 16);
            return entry;
        }
    }
}
