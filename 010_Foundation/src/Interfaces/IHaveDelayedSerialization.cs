using Foundation.Events;

namespace Foundation.Interfaces
{
    /// <summary>
    /// IHaveDelayedSerialization instructs the Venue Serializer to ignore these nodes, as
    /// well as anything chained off of them until their serializers are invoked first.
    /// </summary>
    public interface IHaveDelayedSerialization
    {
        /// <summary>
        /// True makes the venue serializer skip this node and its chain until it is serialised
        /// first.
        /// </summary>
        bool DelaySerialization { get; }
    }
}
