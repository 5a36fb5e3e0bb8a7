namespace Venue.IFNetwork.Extensions
{
    /// <summary>
    /// Daylight saving rule set; USA_Legacy and USA_2007 are presets that store US.
    /// </summary>
    public enum DSTType
    {
        None,
        US,
        USA_Legacy,
        USA_2007
    }

    /// <summary>
    /// Which occurrence of a weekday in the month a daylight saving change falls on.
    /// </summary>
    public enum WeekCount
    {
        First = 1,
        Second,
        Third,
        Fourth,
        Last
    }

    /// <summary>
    /// The device time zone, named after the tz database zone.
    /// </summary>
    public enum GMTTimeZone
    {
        Etc_GMT
    }
}
