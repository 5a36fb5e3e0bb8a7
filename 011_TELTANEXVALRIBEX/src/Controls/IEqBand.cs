namespace TELTANEX.VALRIBEX.Controls
{
    using TELTANEX.VALRIBEX.Graphs;

    /// <summary>
    /// One band of a channel's equalizer and whether it is free, in use or kept back.
    /// </summary>
    public interface IEqBand
    {
        bool IsAvailable { get; }
        bool IsInUse { get; }
        bool IsReserved { get; }
        PEQ_Params PEQCurveParameters { get; }
    }
}
