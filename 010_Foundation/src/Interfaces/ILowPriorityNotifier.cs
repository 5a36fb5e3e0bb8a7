using System.ComponentModel;
using System.Windows.Threading;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Allows .NET properties to be bound to after a low priority.
    /// </summary>
    public interface ILowPriorityNotifier : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged for the named property at low dispatcher priority.
        /// </summary>
        void TriggerLowPriorityNotification(string propertyName);
    }
}
