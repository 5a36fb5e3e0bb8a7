namespace Foundation
{
    /// <summary>How a state variable's value runs over its range.</summary>
    public enum eSvControlLaw
    {
        eLinear,
        eLog,
        eEnum,
        SERIAL_DEVICE_DATA
    }
}
