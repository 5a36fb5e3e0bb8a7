/*
 * Lets callers subscribe a handler to changes of a device state variable and unsubscribe it again.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface IStateVariableChangedNotificationService
    {
        void SubscribeForGuiThreadSvChangeNotification(IDeviceStateVariable stateVariable, StateVariableChangeHandler handler);
        void UnsubscribeForSvChangeNotification(IDeviceStateVariable stateVariable, StateVariableChangeHandler handler);
    }
}
