using System.Runtime.InteropServices;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A 32-bit value and its four bytes over the same memory: b0 is the lowest byte.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public class FourByte
    {
        [FieldOffset(0)] public uint uval;
        [FieldOffset(0)] public byte b0;
        [FieldOffset(1)] public byte b1;
        [FieldOffset(2)] public byte b2;
        [FieldOffset(3)] public byte b3;
    }
}
