/*
 * Holds sync choices: send, receive, include presets and always ask. A Copy method takes another
 * ISyncChoices.
 */
namespace Foundation.Interfaces
{
    public interface ISyncChoices
    {
        bool SendSettings { get; set; }
        bool ReceiveSettings { get; set; }
        bool IncludePresets { get; set; }
        bool AlwaysAsk { get; set; }

        void Copy(ISyncChoices syncChoices);
    }
}
