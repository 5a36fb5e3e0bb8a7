/*
 * Marker interface with no members; a type implements it only as a tag.
 */
namespace Foundation.Interfaces
{
    public interface IImport
    {
    }
}
