/*
 * Keys a media item by a single Guid; the interface adds no other identity.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMediaConfigItemKey
    {
        Guid Guid { get; }
        
    }
}
