/*
 * Preferences that join the general and misc preference sets. The members declared with new hide
 * same-named inherited members, so callers through this interface get these.
 */
namespace Foundation.Interfaces
{
    public interface IPMPreferences : IPreferences, IPMMiscPrefs
    {
        bool SpecifyHiQnetAddOnAutoAmp { get; set; }

        bool IsMeasurementTabEnabled { get; set; }

        new string DefaultRack { get; set; }

        new bool ShowDeviceNames { get; set; }

        new bool ShowContainerNames { get; set; }

        new bool AutomaticZoomFitEnabled { get; set; }
    }
}
