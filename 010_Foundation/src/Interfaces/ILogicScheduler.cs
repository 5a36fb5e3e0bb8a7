/*
 * A logic object that also owns a scheduler event monitor and reads or updates its events as a
 * string.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ILogicScheduler : ILogicObject
    {
        ILogicSchedulerEventMonitor EventMonitor { get; }
        void UpdateSchedulerEvents(object sender, String value);
        string GetSchedulerEvents();
    }
}
