/*
 * Records one stream update as snapshots of the old and new stream info, made with the
 * AVBStreamInfo copy constructor, plus a copy of the removed channel indices.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Utilities
{
    public class UpdatedStreamInfoObj : IUpdatedStreamInfoObj
    {
        public UpdatedStreamInfoObj (IAVBStreamInfo oldAVBStreamInfo, IAVBStreamInfo newAVBStreamInfo, List<int> removedChannelIndex)
        {
            this._oldAVBStreamInfo = new AVBStreamInfo(oldAVBStreamInfo);
            this._newAVBStreamInfo = new AVBStreamInfo(newAVBStreamInfo);
            this._removedChannelIndices = removedChannelIndex.ToList();
        }

        public IAVBStreamInfo OldStreamInfo {get { return this._oldAVBStreamInfo; } }
        public IAVBStreamInfo NewStreamInfo {get { return this._newAVBStreamInfo; } }

        /// <summary>
        /// Returns the internal list, so callers can change it; the constructor's copy only
        /// detaches it from the list passed in.
        /// </summary>
        public List<int> RemovedChannelIndices { get { return this._removedChannelIndices; } }

        IAVBStreamInfo _oldAVBStreamInfo;
        IAVBStreamInfo _newAVBStreamInfo;
        List<int> _removedChannelIndices;
    }
}
