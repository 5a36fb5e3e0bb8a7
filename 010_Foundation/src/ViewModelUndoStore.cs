using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// Keeps the view models that undo commands find again by the key of their venue element.
    /// </summary>
    public class ViewModelUndoStore : IViewModelUndoStore
    {
        private readonly Dictionary<IVenueElementKey, object> _viewModels = new Dictionary<IVenueElementKey, object>();

        public void Add(IVenueElementKey key, object viewModel)
        {
            _viewModels[key] = viewModel;
        }

        public void Remove(IVenueElementKey key)
        {
            _viewModels.Remove(key);
        }

        /// <summary>
        /// The view model stored under the key, or null when there is none.
        /// </summary>
        public object Get(IVenueElementKey key)
        {
            object viewModel;
            return _viewModels.TryGetValue(key, out viewModel) ? viewModel : null;
        }
    }
}
