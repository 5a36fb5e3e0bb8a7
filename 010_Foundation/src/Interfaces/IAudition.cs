/*
 * Audio playback contract for auditioning files: play by path, from a start time or from play
 * info, then pause, resume or stop. It raises status, position and meter events and exposes
 * duration, seek position and channel meters.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAudition : IDisposable
    {
        event AuditionStatusChangedEventHandler AuditonStatusUpdated;
        event AuditionPositionChangedEventHandler AuditionPositionChanged;
        event AuditionMeterChangedEventHandler AuditonMeterChanged;

        TimeSpan Duration { get; }
        TimeSpan CurrentSeekPosition { get; set; }
        float LeftChannelMeterValue { get; set; }
        float RightChannelMeterValue { get; set; }

        void Play(string filePath);
        void Play(string filePath, TimeSpan startTime);
        void Play(IPlayInfo playInfo);
        void Pause();
        void Resume();
        void Stop();
    }
}
