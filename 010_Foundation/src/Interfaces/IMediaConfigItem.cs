/*
 * Declares the contract for one media slot: a playable audio file bound to a slot number, with an
 * optional trigger state variable, a trigger condition and value, a start and stop window, and
 * loop or momentary settings. Implementers raise position, state and item-changed events, carry
 * undo and XML persistence through the inherited interfaces, are disposable, and are keyed by an
 * IMediaConfigItemKey.
 */
using System;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IMediaConfigItem : IHaveMediaControls, IHaveUndoStore, ILinqXml, IDisposable, IHaveKey<IMediaConfigItemKey>
    {
        event MediaPositionChangedEventHandler PositionChanged;
        event MediaConfigItemChangedEventHandler MediaConfigItemChanged;
        event MediaStateChangedEventHandler MediaStateChanged;

        bool CanPlay { get; }
        ushort SlotID { get; }
        string TriggerNameWithPath { get; }
        IDeviceStateVariable Trigger { get; }
        MediaTriggerConditions TriggerCondition { get; set; }
        string TriggerValue { get; set; }
        TimeSpan Duration { get; set; }
        TimeSpan Position { get; }
        string FileName { get; }
        string FilePath { get; }
        bool IsMomentary { get; set; }
        bool IsMediaFilePlayingOnServer { get; set; }
        long LoopCount { get; set; }
        bool IsMomentaryEnabled { get; set; }
        bool IsLoopEnabled { get; set; }
        TimeSpan StartTime { get; set; }
        TimeSpan StopTime { get; set; }

        IVenueElementKey AttachedTriggerNodeKey { get; }
        ITriggerSVData TriggerSVData { get; }
        String TriggerSVContainerName { get; }
        String TriggerSVRoomName { get; }
        bool IsBusy { get; set; }
        void OnStateChanged(object sender, MediaState state);
        void OnPositionChanged(object sender, TimeSpan oldPosition, TimeSpan newPosition);
        /// <summary>
        /// SlotID has only a getter, so UpdateSlotID is the one member here that changes the slot
        /// number.
        /// </summary>
        void UpdateSlotID(ushort slotID);
        void Play(TimeSpan startTime);
        void PlayWithBehaviour();
        void StopWithBehaviour();
        void SeekMediaPosition(TimeSpan position);
        void AssignTrigger(IDeviceStateVariable deviceStateVariable);
        /// <summary>
        /// needToNotify defaults to true, so callers that omit it ask for notification.
        /// </summary>
        void RemoveTrigger(bool needToNotify = true);
        void AssignFile(IAudioFileProperties fileInfo);
        void UpdatePendingTriggerSVAssignment();
        /// <summary>
        /// FilePropToXml and FilePropFromXml are declared as a pair, one producing an XElement and
        /// the other taking one.
        /// </summary>
        XElement FilePropToXml();
        void FilePropFromXml(XElement r);
    }
}
