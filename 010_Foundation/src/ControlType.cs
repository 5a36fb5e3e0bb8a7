/*
 * Control kinds; Discrete, BinarySensory and CountSensory alias Numeric, BinarySensor and Sensor,
 * so each pair compares equal.
 */
namespace Foundation
{
    public enum ControlType
    {
        Numeric,
        Discrete = Numeric,
        Range,
        Sensor,
        BinarySensor,
        String,
        FunctionSingleFire,
        FunctionMultipleFire,
        BinarySensory = BinarySensor,
        CountSensory = Sensor,
    }
}
