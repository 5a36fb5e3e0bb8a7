/*
 * Drives a find bar over the items of the active searchable surface's collection view, stepping
 * the view's current item forward or backward to the next match with wraparound. A flat SearchList
 * is copied from the collection view and rebuilt whenever that view raises CollectionChanged, so
 * list indexes line up with the view's CurrentPosition. Search text and match-case are written
 * into the surface on each change and copied back from it in Reset, which runs when the active
 * document, the layer activation or the surface collection changes. Editing either setting clears
 * the NoResults flag and deselects every item, including items nested in collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Caliburn.Micro;
using Controls.Events;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public class SearchElementViewModel : ViewAware, 
        ISearchElement,
        IHandle<WorkspaceChangedMessage>,
        IHandle<IActiveSurface>,
        IHandle<SearchEvent>,
        IHandleModeChanged<IModeChangedMessage>
    {
        private string _searchContent;
        private bool _isMatchCase;
        private bool _noResults;
        private bool _isSearchContentFocused;
        private ISearch _surface;
        /// <summary>
        /// The view whose CollectionChanged handler is attached; it is tracked apart from _surface
        /// so Reset and Dispose detach from the view actually subscribed to.
        /// </summary>
        private ICollectionView _collectionView;
        private readonly IStateMachine _stateMachine;
        private readonly IEventAggregator _events;
        private readonly ILayerConductor _layerConductor;
        private readonly IActiveDocumentTracker _activeDocumentTracker;

        /// <summary>
        /// Throws for a null event aggregator, surface or state machine; the surface must be
        /// non-null because Initialize reads its collection view straight away. The two state
        /// machine subscriptions route mode changes to Handle(IModeChangedMessage).
        /// </summary>
        public SearchElementViewModel(IEventAggregator events, ISearch surface, IStateMachine stateMachine, ILayerConductor layerConductor, IActiveDocumentTracker activeDocumentTracker)
        {
            if (events == null || surface == null || stateMachine == null)
            {
                throw new ArgumentException("SearchElementViewModel constructor");
            }

            _events = events;
            _events.Subscribe(this);

            _stateMachine = stateMachine;
            _stateMachine.Subscribe(this, MainWorkflow.SimulatorMode);
            _stateMachine.Subscribe(this, MainWorkflow.ProjectMode);

            _surface = surface;

            _layerConductor = layerConductor;
            _layerConductor.ActivationProcessed += LayerChanged;

            _activeDocumentTracker = activeDocumentTracker;

            Initialize();
        }

        /// <summary>
        /// Detaches from the held collection view, the event aggregator and the layer conductor so
        /// this instance no longer receives their events.
        /// </summary>
        public void Dispose()
        {
            if (_collectionView != null)
            {
                _collectionView.CollectionChanged -= OnCollectionViewChanged;
            }

            _events.Unsubscribe(this);
            _layerConductor.ActivationProcessed -= LayerChanged;
        }

        protected ICollectionView CollectionView
        {
            get { return _collectionView; }
        }

        /// <summary>
        /// Snapshot of the collection view's items in enumeration order; an item that is not an
        /// ISurfaceObject is stored as a null entry.
        /// </summary>
        protected IList<ISurfaceObject> SearchList { get; private set; }

        public string SearchContent
        {
            get
            {
                return _searchContent;
            }
            set
            {
                if (_searchContent == value)
                {
                    return;
                }

                // New text invalidates the previous no-result state and the enablement of both
                // find commands; items are then deselected and the text is written back to the
                // surface, so each surface keeps its own search text.
                _searchContent = value;
                NoResults = false;
                NotifyOfPropertyChange(() => SearchContent);
                NotifyOfPropertyChange(() => CanFindNext);
                NotifyOfPropertyChange(() => CanFindPrevious);

                UnSelectAllElements();
                PersistSearchSettings();
            }
        }

        public bool IsSearchContentFocused
        {
            get
            {
                return _isSearchContentFocused;
            }
            set
            {
                _isSearchContentFocused = value;
                NotifyOfPropertyChange(() => IsSearchContentFocused);
            }
        }

        public bool IsMatchCase 
        {
            get
            {
                return _isMatchCase;
            }
            set
            {
                if(_isMatchCase == value)
                {
                    return;
                }

                _isMatchCase = value;
                NoResults = false;
                NotifyOfPropertyChange(() => IsMatchCase);

                UnSelectAllElements();
                PersistSearchSettings();
            }
        }

        /// <summary>
        /// False with no surface or with an empty or missing list; Handle(SearchEvent) uses it to
        /// decide whether to focus the search box.
        /// </summary>
        public bool IsElementPresent 
        {
            get
            {
                if(_surface == null)
                {
                    return false;
                }

                return SearchList != null && SearchList.Count > 0;
            }
        }

        public bool HasSearchableSurface
        {
            get
            {
                return _surface != null;
            }
        }

        public bool CanFindNext
        {
            get
            {
                // Enabled only for text with at least one non-whitespace character; FindPrevious
                // uses the same rule.
                return ValidateSearchContent(_searchContent);
            }
        }

        public bool NoResults 
        {
            get
            {
                return _noResults;
            }
            // Settable only internally: FindItem raises it on a miss, and the text, match-case and
            // Reset paths clear it.
            private set
            {
                if(_noResults == value)
                {
                    return;
                }

                _noResults = value;
                NotifyOfPropertyChange(() => NoResults);
            }
        }

        public bool CanFindPrevious
        {
            get
            {
                return ValidateSearchContent(_searchContent);
            }
        }

        public ISearch Surface
        {
            get { return _surface; }
        }

        public void FindNext()
        {
            FindItem(SearchType.FindNext);
        }

        public void FindPrevious()
        {
            FindItem(SearchType.FindPrevious);
        }

        /// <summary>
        /// Goes through the public setters, so both changes also deselect items and persist to the
        /// surface.
        /// </summary>
        public void RevertToDefault()
        {
            SearchContent = string.Empty;
            IsMatchCase = false;
        }

        /// <summary>
        /// Ignores the message's contents and asks the document tracker for the active document
        /// instead. The old surface's view loses its handler before the switch; a non-searchable
        /// document leaves the control with no surface, while a searchable one goes through Reset
        /// to reattach and reload its settings.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            ISearch search = _activeDocumentTracker.ActiveDocument as ISearch;
            if (_surface != null)
            {
                _surface.CollectionView.CollectionChanged -= OnCollectionViewChanged;
            }

            if(search == null)
            {
                _surface = null;
                NotifyOfPropertyChange(() => IsElementPresent);
                NotifyOfPropertyChange(() => HasSearchableSurface);
            }
            else
            {
                _surface = search;
                Reset();
            }
        }

        public void Handle(SearchEvent message)
        {
            // A search request focuses the text box only when there is something to search.
            if(IsElementPresent)
            {
                IsSearchContentFocused = true;
            }
        }

        public void Handle(IModeChangedMessage message)
        {
            // Mode changes delivered through the state machine subscriptions clear the search
            // text, which through its setter also deselects items and persists the empty text to
            // the surface.
            SearchContent = string.Empty;
        }

        private void Initialize()
        {
            _collectionView = _surface.CollectionView;
            _collectionView.CollectionChanged += OnCollectionViewChanged;
            RebuildSearchList();
        }

        private void OnCollectionViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildSearchList();
        }

        private void LayerChanged(object sender, ActivationProcessedEventArgs e)
        {
            Reset();
        }

        private bool ValidateSearchContent(string searchContent)
        {
            return !string.IsNullOrWhiteSpace(searchContent);
        }
        
        private void FindItem(SearchType type)
        {
            if(!ValidateSearchContent(SearchContent))
            {
                return;
            }

            ISurfaceObject item = null;
            switch(type)
            {
                case SearchType.FindNext:
                    // Forward search scans from just after the current item to the end, then wraps
                    // to scan from the start up to and including the current item. With 10 items
                    // and the current position at 3, indexes 4 to 9 are tried, then 0 to 3, so a
                    // lone match on the current item is found again.
                    item = FindItem(CollectionView.CurrentPosition + 1, SearchList.Count - 1) ?? FindItem(0, CollectionView.CurrentPosition);
                    break;

                case SearchType.FindPrevious:
                    // Backward search mirrors this: from just before the current item down to 0,
                    // then from the last item down to the current one. With no current item
                    // (position -1), the first scan starts at -2 and runs no iterations, and the
                    // second runs from the last index down to -1.
                    item = FindItemReverse(CollectionView.CurrentPosition - 1, 0) ?? FindItemReverse(SearchList.Count -1, CollectionView.CurrentPosition);
                    break;
            }

            if(item == null)
            {
                // A miss leaves the current item where it is and only raises NoResults.
                NoResults = true;
                return;
            }

            // Moving the view's current item selects the match, and CurrentPosition then points at
            // it for the next search.
            CollectionView.MoveCurrentTo(item);
        }

        /// <summary>
        /// Returns the first matching item in the inclusive range from startIndex up to endIndex,
        /// or null when the range is empty, nothing matches or there is no surface.
        /// </summary>
        private ISurfaceObject FindItem(int startIndex, int endIndex)
        {
            if(_surface != null)
            {
                for(int i = startIndex; i <= endIndex; ++i)
                {
                    // Negative indexes are skipped rather than read, and the search text is
                    // trimmed before it is compared.
                    if(i > -1 && _surface.ItemMatch(SearchList[i], SearchContent.Trim(), IsMatchCase))
                    {
                        return SearchList[i];
                    }
                }
            }
            return null;
        }

        private ISurfaceObject FindItemReverse(int startIndex, int endIndex)
        {
            if (_surface != null)
            {
                // Counts down from startIndex to endIndex inclusive; the i > -1 guard keeps the
                // wraparound scan from reading index -1 when the view has no current item.
                for(int i = startIndex; i >= endIndex; --i)
                {
                    if (i > -1 && _surface.ItemMatch(SearchList[i], SearchContent, IsMatchCase))
                    {
                        return SearchList[i];
                    }
                }
            }
            return null;
        }

        private void RebuildSearchList()
        {
            // Replaces the list rather than clearing it, then tells the view whether any elements
            // are present.
            SearchList = new List<ISurfaceObject>();
            foreach (var item in CollectionView)
            {
                SearchList.Add(item as ISurfaceObject);
            }

            NotifyOfPropertyChange(() => IsElementPresent);
        }

        /// <summary>
        /// Reattaches the collection handler to the surface's current view, moving it off the
        /// previous view first so it is never attached twice. Settings are copied into the backing
        /// fields, not through the setters, which would otherwise deselect items and write the same
        /// values back to the surface. Bindings are refreshed and the list rebuilt from the held
        /// view even when there is no surface.
        /// </summary>
        private void Reset()
        {
            if (_surface != null)
            {
                if (_collectionView != null)
                {
                    _collectionView.CollectionChanged -= OnCollectionViewChanged;
                }
                _collectionView = _surface.CollectionView;
                _collectionView.CollectionChanged += OnCollectionViewChanged;
                _searchContent = _surface.SearchContent;
                _isMatchCase = _surface.IsMatchCase;
            }
            NoResults = false;
            NotifyOfPropertyChange(() => Surface);
            NotifyOfPropertyChange(() => CollectionView);
            NotifyOfPropertyChange(() => SearchContent);
            NotifyOfPropertyChange(() => IsMatchCase);
            NotifyOfPropertyChange(() => HasSearchableSurface);

            RebuildSearchList();
        }

        private void PersistSearchSettings()
        {
            if(_surface != null)
            {
                _surface.SearchContent = _searchContent;
                _surface.IsMatchCase = _isMatchCase;
            }
        }

        /// <summary>
        /// Clears IsSelected on every listed item and, through UnSelectCollection, on every item
        /// nested inside collection items.
        /// </summary>
        private void UnSelectAllElements()
        {
            if(SearchList != null && SearchList.Count > 0)
            {
                SearchList.Apply(n =>
                    {
                        var collectionViewModel = n as ICollectionViewModel;
                        if (collectionViewModel != null)
                        {
                            UnSelectCollection(collectionViewModel);
                        }
                        n.IsSelected = false;
                    });
            }
        }

        /// <summary>
        /// Recurses depth-first into nested collections that have items, clearing the children
        /// before the collection item itself.
        /// </summary>
        private void UnSelectCollection(ICollectionViewModel collectionVM)
        {
            collectionVM.Items.Apply(c =>
            {
                var collection = c as ICollectionViewModel;
                if (collection != null && collection.Items.Count > 0)
                {
                    UnSelectCollection(collection);
                }
                c.IsSelected = false;
            });
        }

        public void Handle(IActiveSurface message)
        {
            // Only a notice that the surface collection changed triggers Reset; a null message or
            // any other notice is ignored.
            if(message != null)
            {
                if (message.IsSurfaceCollectionUpdated)
                {
                    Reset();
                }
            }
        }
    }
}
