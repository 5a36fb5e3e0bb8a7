namespace Foundation
{
    public enum ControlType
    {
        Numeric,
        Discrete,
        Range,
        Sensor,
        BinarySensor,
        BinarySensory = BinarySensor,
        CountSensory,
        String,
        FunctionSingleFire,
        FunctionMultipleFire,
    }
}
