/*
 * Draws measurement curves onto a System.Drawing Graphics, tracks the selected channel, and keeps
 * captured traces that can be added, deleted or cleared.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Foundation.Interfaces
{
    public interface IMeasurementCurveManager
    {
        IEnumerable<ITrace> CapTraces { get; }

        void SetRTABarSeperatorVisibility(bool isSeperatorVisible);
        void SetSelectedChannel(IMeasurementParamViewModel channelToSet);
        void DrawCurve(Graphics dc);
        void AddToSavedTrace(ITrace trace);
        void DeleteSavedTrace(ITrace trace);
        void ClearAllTraces();
    }
}
