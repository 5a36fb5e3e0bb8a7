using System.Runtime.InteropServices;
using System.Text;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320, reflected, initial and final value 0xFFFFFFFF) of a string's
    /// UTF-8 bytes. Text controls keep the CRC of the last shown text to tell a change cheaply.
    /// </summary>
    public class Crc32
    {
        private readonly uint[] _table = new uint[256];

        public Crc32()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                _table[i] = c;
            }
        }

        public void StringCrc32(string text, ref uint crc)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
            {
                c = _table[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            crc = c ^ 0xFFFFFFFF;
        }
    }

    /// <summary>The same four bytes seen as a float or as a uint.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct FloatUIntUnion
    {
        [FieldOffset(0)]
        public float _float;

        [FieldOffset(0)]
        public uint _uint32;
    }
}
