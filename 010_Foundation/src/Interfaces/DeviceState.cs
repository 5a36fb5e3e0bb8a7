/*
 * On is 0 and the default; Matched, the last member, is 5.
 */
namespace Foundation.Interfaces
{
    public enum DeviceState
    {
        On,
        Active,
        Synced,
        Venue,
        Discovered,
        Matched,
    }
}
