namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The role a state variable plays in its buddy set: the primary (the channel's own switch)
    /// or one member of a band.
    /// </summary>
    public enum BuddyType
    {
        NONE,
        PRIMARY,
        SECONDARY
    }

    /// <summary>
    /// The processing block a buddy set belongs to; a graph picks its curve kind from it.
    /// </summary>
    public enum BuddyProcessingGroups
    {
        Independent,
        TRIMTONE_BUDDIES,
        LATENCY_BUDDIES,
        SPEAKERPROCESSOR_BUDDIES,
        BANDPASS_FILTER,
        DEESSER_BUDDIES,
        FIR_BUDDIES,
        PARAMETRIC_EQ,
        CROSSOVER,
        DE_ESSER,
        FIR_IIR,
        INPUT_GAIN,
        OUTPUT_GAIN,
        COMPRESSOR,
        HIGH_COMPRESSOR,
        LOW_COMPRESSOR,
        LIMITER,
        GATE,
        AGC,
        EQBandEQs,
        EQBands,
        EQTopoBands,
        TopoEQBands,
        TopoStackEQ,
        TopoStackEQBands,
        DynamicEQBandEQs,
        DynamicEQBands,
        TopoDynamicEQBands,
        DSPBlade
    }

    /// <summary>
    /// A state variable that knows the other state variables of its object it works with (the
    /// parameters of one EQ band, one crossover, one compressor ...). BuddySVIDs lists the set's
    /// ids in the order of the group's parameters; an id the block lacks is 0xFFFF.
    /// </summary>
    public interface ISVBuddiesBase
    {
        BuddyType MyBuddyType { get; }
        BuddyProcessingGroups MyBuddyGroup { get; }
        int[] BuddySVIDs { get; }
    }

    public interface ISVBuddies : ISVBuddiesBase
    {
    }

    /// <summary>A filter-type state variable: the filter types its device accepts.</summary>
    public interface IHProFilterTypeSV
    {
        FilterType[] UsableFilters { get; }
    }

    public partial class StateVariable
    {
        /// <summary>Whether the variable belongs to a buddy set with at least one id.</summary>
        public bool HasValidBuddies()
        {
            var buddies = this as ISVBuddiesBase;
            return buddies != null && buddies.BuddySVIDs != null && buddies.BuddySVIDs.Length > 0;
        }

        public int[] GetBuddySVIDs()
        {
            var buddies = this as ISVBuddiesBase;
            return (buddies != null && buddies.BuddySVIDs != null) ? buddies.BuddySVIDs : new int[0];
        }

        public int GetBuddyCount()
        {
            return GetBuddySVIDs().Length;
        }
    }
}
