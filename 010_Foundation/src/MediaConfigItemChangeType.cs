/*
 * Names which media configuration field changed, from Unknown (0) through IsBusy (13) to All (14).
 */
namespace Foundation
{
	public enum MediaConfigItemChangeType
	{
        Unknown,
        SlotID,
        File,
        StartTime,
        StopTime,
        Trigger,
        TriggerCondition,
        TriggerValue,
        TriggerNameWithPath,
        MediaState,
        Momentary,
        LoopCount,
        ItemPlayedOnServer,
        IsBusy,
        All
	}
}
