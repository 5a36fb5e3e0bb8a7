using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A node that also carries network audio bundles; the slot starting indexes locate input and
    /// output cards.
    /// </summary>
    public interface ISupportCobranet : IHaveCobranetBundles, ISoundwebLondonNode
    {
        int NumberOfInputBundles { get; }
        int NumberOfOutputBundles { get; }
        /// <summary>
        /// Starting index into the card slots for input cards
        /// For NHC32AE (port24) inputs starts at 24
        /// </summary>
        int InputSlotStartingIndex { get; }
        /// <summary>
        /// For NHC32AE (port24) outputs starts at 48
        /// </summary>
        int OutputSlotStartingIndex { get; }
    }
}
