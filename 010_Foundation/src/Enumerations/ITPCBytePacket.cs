/*
 * Declares no members, so implementing it only tags a type.
 */
namespace Foundation.Enumerations
{
    public interface ITPCBytePacket
    {
    }
}
