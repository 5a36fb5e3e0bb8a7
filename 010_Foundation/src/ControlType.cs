namespace Foundation
{
    public enum ControlType
    {
        Numeric,
        Discrete = Numeric,
        Range,
        Sensor,
        BinarySensor,
        BinarySensory = BinarySensor,
        CountSensory = Sensor,
        String,
        FunctionSingleFire,
        FunctionMultipleFire,
    }
}
