using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Frequencies set model
    /// </summary>
    public interface IAKGPresetFreqSet
    {
        /// <summary>
        /// Set unique id
        /// </summary>
        int ID { get; }
        /// <summary>
        /// List of all frequencies in the set.
        /// </summary>
        List<IAKGPresetChannel> Channels { get; }
        /// <summary>
        /// Set name
        /// </summary>
        string Name { get; }
    }
}
