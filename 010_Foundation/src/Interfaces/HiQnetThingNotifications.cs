/*
 * Delegate signatures for state variable and object callbacks; most receive a venue element key,
 * while removal passes the state variable address.
 */
namespace Foundation.Interfaces
{
    public delegate void HandleSVRemovedNotification(StateVariableAddress address);

    public delegate void HiQnetObjectEventDelegate(IVenueElementKey hiQnetObjectKey);

    public delegate void HiQnetStateVariableAddressChangingHandler(IVenueElementKey hiQnetStateVariableKey, ushort addressNew);

    public delegate void HiQnetStateVariableEventDelegate(IVenueElementKey hiQnetStateVariableKey);
}
