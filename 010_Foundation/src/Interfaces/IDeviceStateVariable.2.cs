namespace Foundation.Interfaces
{
    public partial interface IDeviceStateVariable
    {
        /// <summary>
        /// The object of the device that holds this value.
        /// </summary>
        ISVObject Parent { get; }
    }
}
