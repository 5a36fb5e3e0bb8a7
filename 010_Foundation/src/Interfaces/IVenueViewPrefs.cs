namespace Foundation.Interfaces
{
    /// <summary>
    /// Preferences for how the venue view shows and handles its devices.
    /// </summary>
    public interface IVenueViewPrefs
    {
        string DefaultRack { get; set; }
        bool SpecifyHiQnetAddOnAutoAmp { get; set; }
        bool IsMeasurementTabEnabled { get; set; }
        bool ShowDeviceNames { get; set; }
        bool ShowContainerNames { get; set; }
        bool AutomaticZoomFitEnabled { get; set; }
        bool TabletMode { get; set; }
        bool VenueView_ShowHiQnetAddress { get; set; }
        bool VenueView_ShowIPAddress { get; set; }
    }
}
