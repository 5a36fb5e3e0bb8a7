/*
 * Single-method contract returning a node's ushort address, 0 to 65535.
 */
namespace Foundation.Interfaces
{
    public interface NodeAddressAccessor
    {
        ushort GetNodeAddress();
    }
}
