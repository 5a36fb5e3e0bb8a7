using System.ComponentModel;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A surface whose objects can be searched; it keeps its own search text and match-case setting.
    /// </summary>
    public partial interface ISearch
    {
        ICollectionView CollectionView { get; }
        string SearchContent { get; set; }
        bool IsMatchCase { get; set; }
    }
}
