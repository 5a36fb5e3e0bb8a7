/*
 * Link kinds between state variables; IntContinuous is zero and the default.
 */
namespace Foundation.Enumerations
{
    public enum StateVariableLinkTypes
    {
        IntContinuous,
        IntPush,
        BoolContinuous,
        BoolPush,
        Exact,
        Soft,
        Radio,
        RadioOff,
        ONEWAY,
        LOGIC,
    }
}
