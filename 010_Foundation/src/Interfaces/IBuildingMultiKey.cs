/*
 * Declares nothing, so implementing it adds a type and no members.
 */
namespace Foundation.Interfaces
{
    public interface IBuildingMultiKey
    {
    }
}
