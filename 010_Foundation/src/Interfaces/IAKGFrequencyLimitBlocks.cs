/*
 * Contract for one block of a frequency band, holding min and max frequency, step size, RF power,
 * and enabled and tunable flags.
 */
namespace Foundation.Interfaces
{
    public interface IAKGFrequencyLimitBlocks
    {
        bool IsEnabled { get; set; }
        string Name { get; }
        double MinFreq { get; set; }
        double MaxFreq { get; set; }
        double StepSize { get; set; }
        byte RFPower { get; set; }
        bool IsTuneAble { get; set; }
    }
}
