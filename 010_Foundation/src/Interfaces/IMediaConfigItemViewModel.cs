/*
 * Presents one media item to a view. It wraps an IMediaConfigItem as Model and reshapes its values
 * for binding, such as start and stop times split into hour, minute and second strings, and a
 * visibility for the hour box. It is disposable and supports a read-only mode.
 */
using System;
using Caliburn.Micro;
using Foundation.Interfaces;
using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface IMediaConfigItemViewModel : IDisposable, IHaveReadOnlyMode
    {
        ushort SlotID { get; }
        IMediaConfigItem Model { get; }
        BindableCollection<MediaTriggerConditions> PossibleConditions { get; }
        Foundation.MediaTriggerConditions TriggerCondition { get; set; }
        string TriggerValue { get; set; }
        string TriggerNameWithPath { get; }
        bool HasTriggerParameter { get; }
        TimeSpan Duration { get; }
        string File { get; }
        bool IsMomentary { get; set; }
        long LoopCount { get; set; }
        bool IsMomentaryEnabled { get; set; }
        bool IsLoopEnabled { get; set; }
        Visibility CanShowHourBox { get; }
        bool IsFilePresent { get; }
        bool IsMediaFilePlayingOnServer { get;}
        /// <summary>
        /// Start and stop times are exposed here as three separate strings each, while the model
        /// holds them as TimeSpan values.
        /// </summary>
        String StartTimeHH { get; set; }
        String StartTimeMM { get; set; }
        String StartTimeSS { get; set; }
        String StopTimeHH { get; set; }
        String StopTimeMM { get; set; }
        String StopTimeSS { get; set; }
        Brush MediaForeground { get; }
        bool IsSelected { get; set; }
        bool IsBusy { get; set; }
        void AssignTrigger(IDeviceStateVariable parameter);
        void AssignFile(IAudioFileProperties fileInfo);
        void UpdateTiggerPath(TriggerSVPathDepth depth);
        void NotifyAllPropertiesChanged();
    }
}
