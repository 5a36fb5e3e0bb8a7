/*
 * Builds generic explorer tree items that wrap a model of type T keyed by K, with filter,
 * ID-creation and display-name behaviors chosen by enum.
 */
using Caliburn.Micro;
using System;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IGenericExplorerItemFactory
    {
        /// <summary>
        /// K must be equatable and comparable, so item keys can be matched and ordered.
        /// </summary>
        IGenericExplorerItem<K, T> MakeGenericExplorerItem<K, T>(T model, ITreeViewItem parent, ExplorerFilter myFilter, FilterBehaviorType filterType, IDCreationBehaviorType idCreationType, ExplorerDisplayNameBehaviorType displayNameType, IEventAggregator eventAggregator)
            where K : IEquatable<K>, IComparable<K>;
    }
}
