/*
 * Groups AVB stream changes into three lists, new, updated and deleted, plus an IsEmpty flag; each
 * updated entry carries both old and new info.
 */
using System.Collections.Generic;

namespace Foundation
{
    public interface ITPSChangeList
    {
        List<IAVBStreamInfo> NewStreamInfo { get; set; }
        List<IUpdatedStreamInfoObj> UpdatedStreamInfo { get; set; }
        List<IAVBStreamInfo> DeletedStreamInfo { get; set; }
        bool IsEmpty { get; }
        
    }

}
