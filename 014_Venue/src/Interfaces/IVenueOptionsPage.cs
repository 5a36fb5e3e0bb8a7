namespace Venue
{
    /// <summary>
    /// A page of the venue options dialog.
    /// </summary>
    public interface IVenueOptionsPage
    {
    }

    /// <summary>
    /// A venue options page that writes its edits back to the venue settings.
    /// </summary>
    public interface IVenuePreferences
    {
        void SaveVenuePreferences();
    }

    public interface IFileVersionSettingsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    public interface ITimeZoneSettingsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    public interface ISelfHealingVenueOptionsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    public interface IRoomColorSettingsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    public interface IAudioVenueOptionsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    public interface IGeneralVenueOptionsViewModel : IVenueOptionsPage, IVenuePreferences
    {
    }

    /// <summary>
    /// The venue options dialog.
    /// </summary>
    public interface IVenueOptionsDialog
    {
    }
}
