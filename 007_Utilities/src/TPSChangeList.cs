/*
 * Groups stream changes into three lists of new, updated and deleted stream info; IsEmpty reports
 * true only when all three lists are empty.
 */
using System.Collections.Generic;
using Foundation;

// This is a data type that describes a unit of change.

namespace Utilities
{
    public class TPSChangeList : ITPSChangeList
    {
        private List<IAVBStreamInfo> _newStreamInfo = new List<IAVBStreamInfo>();
        private List<IUpdatedStreamInfoObj> _updatedStreamInfo = new List<IUpdatedStreamInfoObj>();
        private List<IAVBStreamInfo> _deletedStreamInfo = new List<IAVBStreamInfo>();

        public TPSChangeList()
        {
        }
        /// <summary>
        /// Copies the caller's entries into this object's own lists, so later changes to the lists
        /// passed in are not seen here; a null list throws.
        /// </summary>
        public TPSChangeList (List<IAVBStreamInfo> newStreamInfo, List<IUpdatedStreamInfoObj> updatedStreamInfo, List<IAVBStreamInfo> deletedStreamInfo)
        {
            this._newStreamInfo.AddRange(newStreamInfo);
            this._updatedStreamInfo.AddRange(updatedStreamInfo);
            this._deletedStreamInfo.AddRange(deletedStreamInfo);
        }

        /// <summary>
        /// Unlike the constructor, these setters store the caller's list itself, so that list is
        /// shared; assigning null here makes IsEmpty throw.
        /// </summary>
        public List<IAVBStreamInfo> NewStreamInfo
        {
            get { return this._newStreamInfo; }
            set { this._newStreamInfo = value; }
        }
        public List<IUpdatedStreamInfoObj> UpdatedStreamInfo
        {
            get { return this._updatedStreamInfo; }
            set { this._updatedStreamInfo = value; }
        }
        public List<IAVBStreamInfo> DeletedStreamInfo
        {
            get { return this._deletedStreamInfo; }
            set { this._deletedStreamInfo = value; }
        }

        public bool IsEmpty
        {
            get
            {
                if (this.DeletedStreamInfo.Count == 0 && this.UpdatedStreamInfo.Count == 0 && this.NewStreamInfo.Count == 0)
                    return true;

                return false;
            }
        }
    }
}
