/*
 * Holds a time zone and a daylight saving rule whose start and end are each given by week count,
 * day, weekday, month, hour and minute. The settings stream to XML, clone, revert to defaults, and
 * copy from another instance.
 */
using System;
using Venue.IFNetwork.Extensions;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The venue's time zone and daylight saving rule, kept in the venue file.
    /// </summary>
    public interface ITimeZoneSettings : IStreamXml, ICloneable
    {
        void RevertToDefault();

        DSTType DSTType { get; set; }
        GMTTimeZone TimeZone { get; set; }
        string SerializedStandardTimeZone { get; set; }

        /// <summary>
        /// The End and Start groups hold the same six fields, one group for each boundary of the
        /// rule.
        /// </summary>
        WeekCount EndCount { get; set; }
        int EndDay { get; set; }
        int EndHour { get; set; }
        int EndMinute { get; set; }
        DayOfWeek EndDOW { get; set; }
        MonthOfYear EndMonth { get; set; }

        WeekCount StartCount { get; set; }
        int StartDay { get; set; }
        int StartHour { get; set; }
        int StartMinute { get; set; }
        DayOfWeek StartDOW { get; set; }
        MonthOfYear StartMonth { get; set; }

        void Copy(ITimeZoneSettings timeZoneInfo);
        void NotifyTimeZoneInfoChanged();
    }
}
