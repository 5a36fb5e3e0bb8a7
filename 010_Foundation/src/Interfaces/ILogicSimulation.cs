/*
 * Drives logic simulation. It can be started against an ISVManager, stopped, or run once, and its
 * reference rate can be set and read as Int64 beside a current rate. It raises events when the
 * rate or the IsActive flag changes, and it exposes a time code and a Report method that writes to
 * a telnet response.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ILogicSimulation : IApplicationDependency
    {
        Boolean IsActive { get; set; }
        Int32 SimulationRate { get; }

        void GlobalDirtyRunOrder();
        void MarkForReset();

        Object SimulationLock { get; }

        /// <summary>
        /// SetReferenceSimulationRate takes an Int64 and also returns one, while SimulationRate is
        /// declared as Int32.
        /// </summary>
        Int64 SetReferenceSimulationRate(Int64 rate);
        Int64 GetReferenceSimulationRate();
        Int64 GetCurrentSimulationRate();

        void ServerStart(ISVManager svMan);
        void ServerStop();

        void RunOnce();

        void Report(ITelnetResponse telnet);

        TimeCode TimeCode { get; }

        event SimulationRateChangeEvent RateChanged;
        event SimulationIsActiveChangedEvent SimulationIsActiveChanged;
    }
}
