namespace Foundation.Interfaces
{
    /// <summary>
    /// Finds the devices on the network and keeps the list of those online.
    /// </summary>
    public partial interface IDiscoveryManager
    {
        void LocateDevice(ushort nodeAddress, bool locate, bool checkAutoLocate);
        void ChangeDeviceState(ushort nodeAddress, enDeviceState state);
        void ReaddressDevice(ushort addressOld, ushort addressNew);
        event NameChangedHandler NameChanged;
        event DeviceStateChangedHandler DeviceStateChanged;
        event CustomAttributeReceivedHandler CustomAttributeReceived;
    }
}
