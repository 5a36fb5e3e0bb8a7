/*
 * Adds to INotifyPropertyChanged a call that triggers a high-priority notification for one
 * property.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IHighPriorityNotifier : INotifyPropertyChanged
    {
        void TriggerHighPriorityNotification(string propertyName);
    }
}
