/*
 * Device states numbered from 0 in declared order; None is the default.
 */
namespace Foundation.Interfaces
{
    public enum DeviceStateType
    {
        None,
        Undefined,
        UnMatched,
        Matched,
        FlashOff,
        Offline,
        JobError,
        Conflict,
        Disabled,
        Matching,
        Synchronizing,
        Previous_Sync,
        Error,
        Service_Conflict,
        Discovered,
        Uninitialized,
        Syncing,
        Discovering,
        Running,
        /// <summary>
        /// An alias of Uninitialized (15), so the two compare equal, and ToString of that value may
        /// give either name.
        /// </summary>
        NotConnected = Uninitialized,
    }
}
