/*
 * Classifies HiQnet things as one of four kinds or Invalid; the later members are aliases, so SV,
 * StateVariable and STATE_VARIABLE all equal StateVariableThing.
 */
namespace Foundation.Interfaces
{
    public enum HiQnetThingType
    {
        Invalid = 0,
        NodeThing = 1,
        VirtualDeviceThing = 2,
        ObjectThing = 3,
        StateVariableThing = 4,
        HiQnetStateVariable = StateVariableThing,
        SV = StateVariableThing,
        Obj = ObjectThing,
        UNKNOWN = Invalid,
        STATE_VARIABLE = StateVariableThing,
        OBJECT = ObjectThing,
        Object = ObjectThing,
        StateVariable = StateVariableThing,
    }
}
