/*
 * Declares the logic surface view model, which is a wire surface with clipboard guards and flags
 * for showing run order and for simulating. It also declares the logic virtual device, which
 * tracks a dirty run order and whether a reset is required, and recalculates the run order.
 */
using System;
using Caliburn.Micro;
using Foundation.Events;
using Microsoft.Win32;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// IHandle&lt;SelectionEvent&gt; requires a Handle(SelectionEvent) method, which
    /// Caliburn.Micro's event aggregator calls for each published SelectionEvent once the instance
    /// is subscribed.
    /// </summary>
    public interface ILogicSurfaceViewModel : IWireSurfaceViewModel, IGuardClipboardCommands,
                                              IHandle<SelectionEvent>
    {
        Boolean IsShowingRunOrder { get; set; }
        Boolean IsSimulating { get; set; }
    }

    public interface ILogicVirtualDevice : ISoundwebLondonVirtualDevice
    {
        bool dirtyRunOrder { get; } // dirty calculation
        void RunOrderDirty();
        void LogicChanged();
        void ResetLogic();
        bool ResetRequired { get; }
        void CalculateRunOrder();
        int MaxWeighting { get; }
        TimeCode TimeCode { get; }
    }
}
