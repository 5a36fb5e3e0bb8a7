namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What the speaker tuning needs to know of an array: how many boxes of each model it holds,
    /// which circuits fire to the rear, and its tuning data.
    /// </summary>
    public interface ISendSpeakerTuning
    {
        SpeakerTuningData TuningData { get; }
        bool IsMonitor { get; }
        bool HasRearFiringSpeakers { get; }
        int SpeakerCount(SpeakerModel target);
        int SpeakerCountBlur(bool topBoxes);
        int SpeakerCountXLT();
        bool IsCircuitRearFiring(int circuitId);
    }
}
