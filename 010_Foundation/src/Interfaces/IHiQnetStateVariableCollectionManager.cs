/*
 * Holds device state variables and finds them by key or by address. An address can be given in
 * three ways: an IQNet address with a variable number, a StateVariableAddress, or an object key
 * with a variable number. Additions, removals and address changes are announced through broad
 * events and through keyed Subscribe and UnSubscribe pairs. Removal has separate removing and
 * removed notifications.
 */
using Foundation.Interfaces;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHiQnetStateVariableCollectionManager
    {
        event HiQnetStateVariableEventDelegate HiQnetStateVariableAdded;
        void SubscribeForHiQnetStateVariableAdded(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        void UnSubscribeFromHiQNetStateVariableAdded(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        event HiQnetStateVariableEventDelegate HiQnetStateVariableRemoving;
        void SubscribeForHiQnetStateVariableRemoving(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        void UnSubscribeFromHiQNetStateVariableRemoving(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        event HiQnetStateVariableEventDelegate HiQnetStateVariableRemoved;
        void SubscribeForHiQnetStateVariableRemoved(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        void UnSubscribeFromHiQNetStateVariableRemoved(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableEventDelegate callback);

        /// <summary>
        /// The event is named Changing while its Subscribe pair is named Changed, and both use
        /// HiQnetStateVariableAddressChangingHandler.
        /// </summary>
        event HiQnetStateVariableAddressChangingHandler HiQnetStateVariableAddressChanging;
        void SubscribeForHiQnetStateVariableAddressChanged(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableAddressChangingHandler callback);

        void UnSubscribeFromHiQNetStateVariableAddressChanged(IVenueElementKey hiQnetSVKey,
            HiQnetStateVariableAddressChangingHandler callback);

        IDeviceStateVariable FindStateVariableByKey(IVenueElementKey key);

        IDeviceStateVariable FindStateVariableByAddress(IQNetAddress iqAddress, ushort svAddress);

        IDeviceStateVariable FindStateVariableByAddress(StateVariableAddress svAddress);

        IDeviceStateVariable FindStateVariableByAddress(IVenueElementKey hiqnetObjectKey, ushort svAddress);

        bool AddStateVariable(IDeviceStateVariable hiQnetStateVariable);

        bool RemoveStateVariable(IDeviceStateVariable hiQnetStateVariable);

        /// <summary>
        /// Takes only the new ushort address for the given variable.
        /// </summary>
        void StateVariableAddressChanged(IDeviceStateVariable hiQnetStateVariable, ushort newAddress);

        /// <summary>
        /// Takes only the key of the added variable, unlike AddStateVariable, which takes the
        /// variable itself.
        /// </summary>
        void NotifyOfHiQnetStateVariableAdded(IVenueElementKey hiQnetStateVariableKey);
    }
}
