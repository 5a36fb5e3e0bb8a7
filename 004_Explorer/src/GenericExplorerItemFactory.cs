/*
 * Creates GenericExplorerItem instances by looking up the filter, ID-creation and display-name
 * behaviors in the injected behavior store by their enum kinds. It then passes them, along with
 * the caller's model, parent, filter category and event aggregator, to the item constructor. Only
 * the ID lookup depends on the key type.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Explorer
{
    public class GenericExplorerItemFactory : IGenericExplorerItemFactory
    {
        private IBehaviorStore _explorerBehaviorStore;

        public GenericExplorerItemFactory(IBehaviorStore explorerBehaviorStore)
        {
            _explorerBehaviorStore = explorerBehaviorStore;
        }

        public IGenericExplorerItem<K, T> MakeGenericExplorerItem<K, T>(T model,
                                                                        ITreeViewItem parent, 
                                                                        ExplorerFilter myFilter,
                                                                        FilterBehaviorType filterType,
                                                                        IDCreationBehaviorType idCreationType,
                                                                        ExplorerDisplayNameBehaviorType displayNameType,
                                                                        IEventAggregator eventAggregator)
            where K : IEquatable<K>, IComparable<K>
        {
            var filterBehavior = _explorerBehaviorStore.GetBehaviorFromStore(filterType);
            // K is given explicitly so the store returns an ID behavior typed for this item's key;
            // the other two lookups are not generic.
            var uniqueIdCreationBehavior = _explorerBehaviorStore.GetBehaviorFromStore<K>(idCreationType);
            var displayNameBehavior = _explorerBehaviorStore.GetBehaviorFromStore(displayNameType);

            return new GenericExplorerItem<K, T>(model, parent, myFilter, filterBehavior, uniqueIdCreationBehavior, displayNameBehavior, eventAggregator);
        }
    }
}
