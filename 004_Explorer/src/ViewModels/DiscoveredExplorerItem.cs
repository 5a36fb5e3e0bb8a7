/*
 * The generic base for tree nodes built from discovery. The constructor stores the event
 * aggregator and subscribes the instance to it, so any subclass that implements IHandle gets
 * messages without subscribing itself. It also supplies a permission check for adding devices, and
 * a helper that refreshes IsLocating on a container when one of its child devices changes state.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Explorer.ViewModels
{
    public abstract class DiscoveredExplorerItem<T, IMAGEKEY> : VenueExplorerItem<T, IMAGEKEY>
        where T : IHaveKey<IVenueElementKey>, INameable
    {
        protected IEventAggregator _eventAggregator;


        public DiscoveredExplorerItem(T model, IVenueExplorerItem parent, IEventAggregator eventAggregator)
            : base(model, parent)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);

            new System.Windows.ResourceDictionary();
        }

        protected bool CanAddNodes
        {
            get
            {
                ISession session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // With no current session, adding devices is allowed.
                return session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.AllowAddingDevices);
            }
        }

        protected void HandleDeviceStateChangedForContainer(ushort nodeAddress, enDeviceState deviceState)
        {
            // Address zero and a missing child list are ignored. Otherwise the first child whose
            // device address matches raises IsLocating on this container, and the scan stops
            // there.
            if (Children == null || nodeAddress == 0 ) return;

            foreach (ITreeViewItem ti in Children) 
            {
                var ndm = ti?.Model as IDiscoveredDeviceModel;
                if (ndm != null && ndm.Address == nodeAddress)
                {
                    NotifyOfPropertyChange("IsLocating");
                    break;
                }
            }
        }

    }
}
