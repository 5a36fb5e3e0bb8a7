namespace Foundation.Interfaces
{
    public interface IPMPreferences : IPreferences, IPMMiscPrefs
    {
        bool SpecifyHiQnetAddOnAutoAmp { get; set; }

        bool IsMeasurementTabEnabled { get; set; }
    }
}
