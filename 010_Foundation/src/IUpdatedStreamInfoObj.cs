/*
 * Describes one changed stream as its old info, new info and removed channel indices.
 */
using System.Collections.Generic;

namespace Foundation
{
    public interface IUpdatedStreamInfoObj
    {
        IAVBStreamInfo OldStreamInfo { get; }
        IAVBStreamInfo NewStreamInfo { get; }
        List<int> RemovedChannelIndices { get; }
    }
}
