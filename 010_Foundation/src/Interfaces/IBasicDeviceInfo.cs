namespace Foundation.Interfaces
{
    /// <summary>
    /// Static facts about a device kind, used to decide its layout and which features are offered.
    /// </summary>
    public interface IBasicDeviceInfo
    {
        DeviceCategory Category { get; }
        /// <summary>
        /// The only settable member here, because an ad hoc device must be able to change its
        /// container type.
        /// </summary>
        DeviceContainerType ContainerType { get; set; }    //needs to be able to be set in the case of an adhoc device
        string ExecutablePath { get; }
        /// <summary>
        /// Both rack dimensions are doubles, so fractional rack units are allowed.
        /// </summary>
        bool IsRackType { get; }
        int NumberOfChannels { get; }
        /// <summary>
        /// Rack width in rack units; read this together with IsRackType.
        /// </summary>
        double RackWidthUnits { get; }
        double RackHeightUnits { get; }
        /// <summary>
        /// When false, the device name is expected to stay fixed.
        /// </summary>
        bool AllowsNameChange { get; }
        bool HasAvb { get; }
        bool HasAvbPool { get; }
        bool HasScheduler { get; }
        bool HasMediaPlayer { get; }
        bool IsUsb { get; }
        /// <summary>
        /// Brand, Family and Model are read-only strings that together name the product.
        /// </summary>
        string Brand { get; }
        string Family { get; }
        string Model { get; }
    }
}
