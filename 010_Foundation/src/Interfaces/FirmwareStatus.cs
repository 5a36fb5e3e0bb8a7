/*
 * Nine firmware states numbered 0 to 8; Unknown is zero and is the default value.
 */
namespace Foundation.Interfaces
{
    public enum FirmwareStatus
    {
        Unknown,
        Incompatible,
        Flash,
        InProgress,
        NeedsReboot,
        BadFirmware,
        NotAvailable,
        MatchRequired,
        AccessControlLocked,
    }
}
