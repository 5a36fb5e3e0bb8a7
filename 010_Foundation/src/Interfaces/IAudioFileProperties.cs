/*
 * Describes an audio file by its path, its duration and whether it is valid.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAudioFileProperties
    {
        bool IsValid { get; }
        TimeSpan Duration { get; }
        string FilePath { get; }
    }
}
