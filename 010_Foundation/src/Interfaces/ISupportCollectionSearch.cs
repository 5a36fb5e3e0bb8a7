/*
 * Returns the surface object that matches a search term, optionally matching case.
 */
namespace Foundation.Interfaces
{
    public interface ISupportCollectionSearch
    {
        ISurfaceObject ItemMatch(string searchTerm, bool matchCase);
    }
}
