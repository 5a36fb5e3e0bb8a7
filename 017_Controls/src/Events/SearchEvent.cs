namespace Controls.Events
{
    /// <summary>
    /// Asks the search element to take the keyboard focus for a new search.
    /// </summary>
    public class SearchEvent
    {
    }

    /// <summary>
    /// The direction of a search through the surface's elements.
    /// </summary>
    public enum SearchType
    {
        FindNext,
        FindPrevious
    }
}
