using System.ComponentModel;

namespace Venue.Interfaces
{
    /// <summary>
    /// The items a search runs over, as the view shows them.
    /// </summary>
    public interface ISearchCollection
    {
        ICollectionView CollectionView { get; }
    }

    /// <summary>
    /// What a search looks for: the text, and whether its case must match.
    /// </summary>
    public interface ISearchSettings
    {
        string SearchContent { get; set; }
        bool IsMatchCase { get; set; }
    }
}
