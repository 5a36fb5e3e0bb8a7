/*
 * Sync intervals numbered 0 to 5 by position; the time spans live only in Description, so
 * FourHours is 3, not 240.
 */
using System.ComponentModel;

namespace Foundation
{
    public enum NTPSyncInterval
    {
        [Description("30 minutes")] ThirtyMinutes,
        [Description("1 hour")] OneHour,
        [Description("2 hours")] TwoHours,
        [Description("4 hours")] FourHours,
        [Description("8 hours")] EightHours,
        [Description("12 hours")] TwelveHours
    }
}
