/*
 * Empty marker interface; a type implements it only as a tag.
 */
namespace Foundation.Interfaces
{
    public interface ISearchSupport
    {
    }
}
