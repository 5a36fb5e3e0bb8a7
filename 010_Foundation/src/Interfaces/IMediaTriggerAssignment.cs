/*
 * Extends the media item data with the trigger condition and value, both read-only here.
 */
namespace Foundation.Interfaces
{
    public interface IMediaTriggerAssignment : IMediaConfigItemData
    {
        MediaTriggerConditions TriggerCondition { get; }
        string TriggerValue { get; }

    }
}
