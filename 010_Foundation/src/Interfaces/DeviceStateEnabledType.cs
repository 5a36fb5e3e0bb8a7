/*
 * States numbered from 0 in declared order; an unset value reads as Online.
 */
namespace Foundation.Interfaces
{
    public enum DeviceStateEnabledType
    {
        Online,
        Disabled,
        Enabled,
        MatchedOnly,
        FlashingWasOnline,
        Conflict,
        Disabled_Previous_Sync,
        Sync,
        SyncNoToggle,
    }
}
