/*
 * Holds a sample rate and the pulldown setting kept alongside it.
 */
namespace Foundation.Interfaces
{
    public interface IHaveSampleRate
    {
        SampleRate SampleRate { get; set; }
        SampleRatePulldown SampleRatePulldown { get; set; }
    }
}
