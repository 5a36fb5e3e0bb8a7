using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// interface intended for Tree population using IUniqueDesignation
    /// </summary>
    public interface INamedDesignation : IUniqueDesignation
    {
        /// <summary>
        /// Data for grouping entries in the tree.
        /// </summary>
        DataObject GroupingData { get; }
        string DisplayName { get; }
    }
}
