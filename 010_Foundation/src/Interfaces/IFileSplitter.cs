/*
 * Declares nothing, so implementing it asks no members of a class.
 */
namespace Foundation.Interfaces
{
    public interface IFileSplitter
    {
    }
}
