/*
 * Builds a tree item whose filtering, unique-ID creation and display name are each handed off to a
 * behavior object supplied at construction. The constructor stores all behaviors before it
 * computes the ID, because CreateUniqueId reads the ID behavior. Renames pass through the
 * display-name behavior. A refresh message is published on the event aggregator only when the name
 * the behavior reports afterwards differs from before.
 */
using System;
using Caliburn.Micro;
using Foundation.Interfaces;


namespace Explorer
{
    public class GenericExplorerItem<K, T> 
        : Explorer.ViewModels.ExplorerItemViewModel<K, T>, 
                                        IGenericExplorerItem<K, T> 
    where K : IEquatable<K>, IComparable<K>
    {
        private IFilterBehavior _filterBehavior;
        private IUniqueIdCreationBehavior<K> _uniqueIdCreationBehavior;
        private IExplorerDisplayNameBehavior _displayNameBehavior;
        /// <summary>
        /// The filter category this item belongs to. It is given to the filter behavior alongside
        /// whatever filter the explorer asks about.
        /// </summary>
        private ExplorerFilter _myFilter;
        protected readonly IEventAggregator _eventAggregator;

        public GenericExplorerItem(T model, 
                                   ITreeViewItem parent,
                                   ExplorerFilter myFilter,
                                   IFilterBehavior filterBehavior,
                                   IUniqueIdCreationBehavior<K> uniqueIdCreationBehavior,
                                   IExplorerDisplayNameBehavior displayNameBehavior,
                                   IEventAggregator eventAggregator)
            : base (model, parent)
        {
            _eventAggregator = eventAggregator;
            _myFilter = myFilter;
            _filterBehavior = filterBehavior;
            _uniqueIdCreationBehavior = uniqueIdCreationBehavior;
            _displayNameBehavior = displayNameBehavior;
            // This must come after the assignments above. Otherwise CreateUniqueId would see a
            // null ID behavior and the key would fall back to default(K).
            _id = CreateUniqueId();
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            return _filterBehavior.IsFiltered(filter, _myFilter, this);;
        }

        protected override K CreateUniqueId()
        {
            // With no ID behavior the key is default(K), which is null for a reference key type;
            // subclasses that pass null here set _id themselves.
            return (_uniqueIdCreationBehavior != null ? _uniqueIdCreationBehavior.CreateUniqueId(this) : default(K));
        }

        public override string DisplayName
        {
            get
            {
                return _displayNameBehavior.GetDisplayName(this);
            }
            set
            {
                // Null, empty or whitespace names are ignored, as is any rename while editing is
                // off; otherwise the trimmed text is used, so "  Lobby " is stored as "Lobby".
                if (CanEditName && !String.IsNullOrWhiteSpace(value)) //no need to worry about CanEditName being set to false / handling it intelligently because it gets figured out every time the explorer changes display mode.
                {
                    // The old name is read through the behavior so the check below compares what
                    // the behavior reports, not the raw input; a behavior that rejects or
                    // normalises the value to the same name publishes nothing.
                    string origName = DisplayName;
                    _displayNameBehavior.SetDisplayName(this, value.Trim());

                    // Catches when an Emblem is renamed.
                    if (origName != DisplayName)
                    {
                        _eventAggregator.Publish(new ExplorerRefreshMessage(), null);
                    }
                }
            }
        }
    }
}
