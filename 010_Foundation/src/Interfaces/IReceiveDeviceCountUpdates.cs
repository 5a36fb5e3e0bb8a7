/*
 * Callback that receives a DeviceState together with its new count.
 */
namespace Foundation.Interfaces
{
   public interface IReceiveDeviceCountUpdates
   {
      void DeviceCountChanged(DeviceState deviceState, int newCount);
   }
}
