/*
 * Network info record with a type code, a byte size and byte-array reading and writing. The int
 * argument is passed by reference, so an implementation can advance it across successive calls on
 * one array.
 */
namespace Foundation.Interfaces
{
    public interface INetInfo
    {
        ushort netType { get; }

        ushort SizeOf();
        void Twiddle();
        void FromByteArray(byte[] array, ref int c);
        byte[] ToByteArray();

        void ToByteArray(byte[] array, ref int c);
    }

}
