/*
 * Takes property-change notifications; the overload is chosen by whether the sender is high or low
 * priority.
 */
namespace Foundation.Interfaces.Processing_Objects
{
    public interface IUpdateQueue
    {
        void Notify(IHighPriorityNotifier objectChanged, string propertyChanged);
        void Notify(ILowPriorityNotifier objectChanged, string propertyChanged);
    }
}
