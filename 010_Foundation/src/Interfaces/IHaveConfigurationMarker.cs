using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// I originally wanted to use IConfigurableNode for the purpose of classifying
    /// things that participate in an idea of a configuration, however, Laguna uses the
    /// term "configuration" to describe something totally different, and so I needed a
    /// new term, and I wasn't, so I just made this one up. Basically, anything that implements
    /// this marker will participate in an exclusive idea of what configuration they used
    /// to become what they currently are.
    /// </summary>
    public interface IHaveConfigurationMarker : INode
    {
        /// <summary>
        /// Assigns a new Guid marker, recording why the configuration identity changed.
        /// </summary>
        void PickNewMarker(string reason);
        Guid Marker { get; }
    }
}
