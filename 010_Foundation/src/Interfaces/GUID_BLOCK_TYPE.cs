/*
 * Holds a device's 16-byte identity in its own fixed-size array and compares identities byte by
 * byte, so equal contents give equal instances and equal hash codes.
 */
using System;
using System.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The 16-byte identity (GUID or serial number) a device reports on the network; all zeros when unknown.
    /// </summary>
    public class GUID_BLOCK_TYPE
    {
        public const int Length = 16;

        public GUID_BLOCK_TYPE()
        {
            Guid = new byte[Length];
        }

        public GUID_BLOCK_TYPE(byte[] guid)
        {
            Guid = new byte[Length];
            // Shorter or null input leaves the rest zero; longer input keeps only its first 16
            // bytes.
            if (guid != null)
                Array.Copy(guid, Guid, Math.Min(guid.Length, Length));
        }

        public byte[] Guid { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as GUID_BLOCK_TYPE;
            return other != null && Guid.SequenceEqual(other.Guid);
        }

        public override int GetHashCode()
        {
            return Guid.Aggregate(17, (hash, b) => hash * 31 + b);
        }

        public override string ToString()
        {
            // Writes the bytes as dash-separated hex pairs.
            return BitConverter.ToString(Guid);
        }
    }
}
