namespace Foundation.Interfaces
{
    public partial interface IDeviceStateVariable
    {
        /// <summary>
        /// The object of the device that holds this value.
        /// </summary>
        ISVObject Parent { get; }

        /// <summary>
        /// A raw value of this variable (Min, Max, a stored value) in its units.
        /// </summary>
        double ValueToUnitValue(object value);

        /// <summary>
        /// The object address and SV ID of this value.
        /// </summary>
        StateVariableAddress Address { get; }
    }
}
