using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// Time zone page of the venue options: edits a clone of the venue's time zone settings, so
    /// that closing without saving leaves them untouched.
    /// </summary>
    public class TimeZoneSettingsViewModel : ViewAware, ITimeZoneSettingsViewModel
    {
        private readonly ITimeZoneSettings _timeZoneSettingsOriginal;
        private readonly ITimeZoneSettings _timeZoneSettingsClone;

        public TimeZoneSettingsViewModel(ITimeZoneSettings timeZoneSettings, INodeAggregator nodeAggregator)
        {
            GuardClause.Confirm("TimeZoneSettingsViewModel", timeZoneSettings, nodeAggregator);
            _timeZoneSettingsOriginal = timeZoneSettings;
            _timeZoneSettingsClone = timeZoneSettings.Clone() as ITimeZoneSettings;
        }

        /// <summary>
        /// The settings the page edits.
        /// </summary>
        public ITimeZoneSettings TimeZoneSettings
        {
            get { return _timeZoneSettingsClone; }
        }

        /// <summary>
        /// Writes the edited values back and tells the listeners of the venue's settings.
        /// </summary>
        public void SaveVenuePreferences()
        {
            _timeZoneSettingsOriginal.Copy(_timeZoneSettingsClone);
            _timeZoneSettingsOriginal.NotifyTimeZoneInfoChanged();
        }
    }
}
