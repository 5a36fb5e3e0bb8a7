/*
 * Declares no members, so implementing it only tags a type.
 */
namespace Foundation.Interfaces
{
    public interface IVirtualDevice
    {
    }
}
