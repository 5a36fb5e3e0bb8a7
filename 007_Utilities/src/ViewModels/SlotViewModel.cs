using Caliburn.Micro;
using Foundation.Interfaces;

namespace Utilities.ViewModels
{
    /// <summary>
    /// A place in a container that holds at most one device; the view binds to its device.
    /// </summary>
    public class SlotViewModel : PropertyChangedBase
    {
        protected readonly ICollectionViewModel _parent;
        protected IVenueObject _device;

        public SlotViewModel(ICollectionViewModel parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The device in this slot; null for an empty slot.
        /// </summary>
        public virtual IVenueObject Device
        {
            get { return _device; }
            set
            {
                _device = value;
                NotifyOfPropertyChange(() => Device);
            }
        }
    }
}
