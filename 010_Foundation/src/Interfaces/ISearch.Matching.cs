namespace Foundation.Interfaces
{
    public partial interface ISearch
    {
        /// <summary>
        /// Whether the object matches the search text.
        /// </summary>
        bool ItemMatch(ISurfaceObject item, string searchContent, bool isMatchCase);
    }
}
