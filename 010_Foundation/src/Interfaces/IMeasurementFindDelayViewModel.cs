/*
 * Disposable view model with a MeasuredDelay float and an IsInsertDelay flag. It can be
 * initialised with a channel name, and it can find the delay, insert it or cancel.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMeasurementFindDelayViewModel : IDisposable
    {
        bool IsInsertDelay { get; set; }

        float MeasuredDelay { get; set; }

        void Initialize(string channel);
        
        void InsertDelay();

        void FindDelay();

        void OnCancel();
    }
}
