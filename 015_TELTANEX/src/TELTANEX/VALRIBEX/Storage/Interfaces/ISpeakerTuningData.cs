namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container that keeps the tuning of its speakers.
    /// </summary>
    public interface ISpeakerTuningData
    {
        SpeakerTuningData TuningData { get; }
    }
}
