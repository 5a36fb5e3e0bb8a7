
namespace Foundation.Interfaces
{
    public interface IHavePMSyncRequest
    {
        /// <summary>
        ///  A property that tells whether the owner needs sync with the passed amp model
        ///  -1:              the amp model is not assigned to PM
        ///  0:               the amp model is assigned to PM and needs no sync
        ///  other value(>0): the amp model is assigned to PM and needs sync for all the  sync request levels
        /// </summary>
        int NeedSyncForDevice { get; set; }

        /// <summary>
        /// Sends to the model without waiting for replies.
        /// </summary>
        void SendDataWithoutWait(IDiscoveredDeviceModel deviceModel);
    }
}
