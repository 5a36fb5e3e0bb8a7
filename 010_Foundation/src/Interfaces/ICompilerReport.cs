/*
 * Declares a compiler report view model that handles mode-entered and selection messages, clears
 * its selected record, and updates for one device ID or a list of them.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface ICompilerReport : IApplicationDependency, IWindowViewModel, IReapOnlyOnApplicationClose, IHandleModeChanged<IModeEnteredMessage>, IHandle<SelectionEvent>, IViewAware
    {
        void ResetSelectedRecord();

        void UpdateCompilerReport(Guid deviceId);
        void UpdateCompilerReport(List<Guid> deviceId);
    }
}
