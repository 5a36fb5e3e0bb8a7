namespace Foundation.Interfaces
{
    public interface IPMPreferences : IPreferences, IPMMiscPrefs
    {
        bool SpecifyHiQnetAddOnAutoAmp { get; set; }

        bool IsMeasurementTabEnabled { get; set; }

        /// <summary>
        /// The one default rack that both the venue view and the miscellaneous preferences name.
        /// </summary>
        new string DefaultRack { get; set; }
    }
}
