using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Frequency band model for devices. List of device settings for device presets.
    /// Contains MinFreq and MaxFreq that decides what condidered an in band device,
    /// MinScanFreq and MaxScanFreq that limits setting of frequency while searching for a match,
    /// MaxRFPower that defines max RF power device can have.
    /// FreqLimitBlocks contains all available frequencies in the band.
    /// </summary>
    public interface IAKGFrequencyBand
    {
        /// <summary>
        /// Members follow the summary above; MinScanFreq and MaxScanFreq are a separate range from
        /// MinFreq and MaxFreq.
        /// </summary>
        string Name { get; set; }
        string BandVariant { get; set; }
        string ScanName { get; set; }
        double MinFreq { get; set; }
        double MaxFreq { get; set; }
        byte MaxRFPower { get; set; }
        double MinScanFreq { get; set; }
        double MaxScanFreq { get; set; }
        List<IAKGFrequencyLimitBlocks> FreqLimitBlocks { get; set; }
        /// <summary>
        /// CloneWithoutFLimits copies the band without the FreqLimitBlocks list; UpdateMinMaxValues
        /// recomputes the band limits.
        /// </summary>
        void CleanMe();
        IAKGFrequencyBand Clone();
        IAKGFrequencyBand CloneWithoutFLimits();
        void UpdateMinMaxValues();
    }
}
