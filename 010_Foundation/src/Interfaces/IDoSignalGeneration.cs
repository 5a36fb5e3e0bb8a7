using TELTANEX.VALRIBEX.Storage;

namespace Foundation.Interfaces
{
    public enum SignalGenerationMode
    {
        SignalGenerationModeOff,
        SignalGenerationModeSineWave,
        SignalGenerationModePinkNoise,
    }

    /// <summary>
    /// A device with a signal generator per channel: the state variables that set its mode, enable,
    /// attenuation and frequency, and the channel's polarity.
    /// </summary>
    public interface IDoSignalGeneration
    {
        StateVariable GetSigGenMode(int channelNumber, SignalGenerationMode mode);
        StateVariable GetSigGenEnable(int channelNumber, SignalGenerationMode mode);
        StateVariable GetSigGenAttenuation(int channelNumber, SignalGenerationMode mode);
        StateVariable GetSigGenFrequency();
        StateVariable GetPolarity(int channelNumber);
    }
}
