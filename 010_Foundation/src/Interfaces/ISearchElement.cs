/*
 * Marker interface with no members, used only as a tag.
 */
namespace Foundation.Interfaces
{
    public interface ISearchElement
    {
    }
}
