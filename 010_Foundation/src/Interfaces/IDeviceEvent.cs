/*
 * Declares an event by category, ID and name, plus a read-only list of event IDs.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IDeviceEvent
    {
        int Category { get; }
        int EventID { get; }
        string EventName { get; }
        IReadOnlyList<int> EventIDs { get; }
    }
}
