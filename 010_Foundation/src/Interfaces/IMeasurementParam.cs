/*
 * Disposable measurement channel with display and group names, group and measurement types, a
 * float delay with a tracking flag, sample rate, FFT setting and a read-only IsPlaying flag.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMeasurementParam : IDisposable
    {
        string DisplayName { get; set; }
        string GroupName { get; set; }
        SAPI_GROUP_TYPE GroupType { get; set; }
        SAPI_MEAS_TYPE MeasurementType { get; set; }
        float Delay { get; set; }
        bool DelayTrackState { get; set; }
        bool IsPlaying { get; }
        int SampleRate { get; set; }
        SAPI_FFT FFT { get; set; }

        /// <summary>
        /// Play and Stop return a bool, whereas SetRunningStatus takes the new flag directly and
        /// returns nothing.
        /// </summary>
        bool Play();
        bool Stop();
        void SetRunningStatus(bool newValue);
    }
}
