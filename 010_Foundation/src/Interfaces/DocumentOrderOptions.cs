/*
 * Options numbered from 0 in declared order; an unset value is Unordered, while None is 15.
 */
namespace Foundation.Interfaces
{
    public enum DocumentOrderOptions
    {
        Unordered,
        DontCare,
        Left,
        CUSTOMPANEL_SVATTACH,
        Measurement,
        Normal,
        Anywhere,
        Venue,
        Second,
        Fourth,
        AuxiliaryScreen,
        CenteredAboveDefaultView,
        First,
        FirstClass,
        FirstChance,
        None,
        ByIndex,
    }
}
