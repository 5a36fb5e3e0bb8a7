/*
 * Keeps, for each window view model, a list of panes, each tagged with a context object, so one
 * view model can sit in several panes told apart by context. Lookup, add and remove all pick the
 * entry whose context matches by object.Equals, so a null context counts as a key of its own.
 * AddMobilePane rejects a second pane for the same view model and context. RemoveMobilePane throws
 * when no such pair exists and drops a view model once its list empties, so ViewModels lists only
 * view models that still have a pane.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using HostingContextPair = System.Tuple<Foundation.Interfaces.IMobilePane, object>;

// does caching of windows panes

namespace Controls
{
    public class ViewModelToMobilePaneMap
    {
        /// <summary>
        /// Maps each view model to its (pane, context) pairs. Within one list the contexts are
        /// distinct under object.Equals, and no list is left empty.
        /// </summary>
        Dictionary<IWindowViewModel, List<HostingContextPair>> _innerMap;

        public ViewModelToMobilePaneMap()
        {
            _innerMap = new Dictionary<IWindowViewModel, List<HostingContextPair>>();
        }

        /// <summary>
        /// True exactly when GetMobilePane finds a pane, so it follows the same context matching.
        /// </summary>
        public bool ContainsKey(IWindowViewModel viewModel, object context = null)
        {
            return (GetMobilePane(viewModel, context) != null);
        }

        public IMobilePane GetMobilePane(IWindowViewModel viewModel, object context = null)
        {
            if (_innerMap.ContainsKey(viewModel)) {
                var pairsContainingViewModel = _innerMap[viewModel];
                foreach (var pair in pairsContainingViewModel)
                {
                    // object.Equals treats two nulls as equal, so a pane added with no context is
                    // found with no context. A context of "A" never matches a pair stored with
                    // null.
                    if (object.Equals(context, pair.Item2))
                    {
                        return pair.Item1;
                    }
                }
            }

            return null;
        }

        public void RemoveMobilePane(IWindowViewModel viewModel, object context = null)
        {
            if (_innerMap.ContainsKey(viewModel))
            {
                // Only the first match is taken. AddMobilePane keeps contexts unique, so there is
                // at most one match.
                HostingContextPair pairToRemove = null;
                var pairsContainingViewModel = _innerMap[viewModel];
                foreach (var pair in pairsContainingViewModel)
                {
                    if (object.Equals(context, pair.Item2))
                    {
                        pairToRemove = pair;
                        break;
                    }
                }

                if (pairToRemove != null)
                {
                    pairsContainingViewModel.Remove(pairToRemove);
                }
                else
                {
                    throw new System.ArgumentException("The given viewModel and context could not be found.");
                }

                // Dropping the emptied list keeps ViewModels from reporting a view model that has
                // no pane left.
                if (pairsContainingViewModel.Count == 0)
                {
                    _innerMap.Remove(viewModel);
                }
            }
            else
            {
                throw new System.ArgumentException("The given viewModel and context could not be found.");
            }
        }

        public void AddMobilePane(IWindowViewModel viewModel, IMobilePane pane, object context = null)
        {
            if (_innerMap.ContainsKey(viewModel) == false)
            {
                _innerMap.Add(viewModel, new List<HostingContextPair>());
            }

            var pairsContainingViewModel = _innerMap[viewModel];
            // A duplicate context throws before anything is added, so an existing view model's
            // pairs stay as they were.
            foreach (var pair in pairsContainingViewModel)
            {
                if (object.Equals(context, pair.Item2))
                {
                    throw new System.ArgumentException("There is already a pane for the given viewmodel and context");
                }                    
            }

            pairsContainingViewModel.Add(new HostingContextPair(pane, context));
        }
        
        public List<IWindowViewModel> ViewModels
        {
            // Returns a new list of the keys, so callers can add or remove panes while iterating
            // it.
            get { return _innerMap.Keys.ToList(); }
        }
    }
}
