/*
 * Disposable explorer item that exposes the bus slot it is routed to.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IBLULinkSignalExplorerItem : IDisposable
    {
        IBLULinkBusSlot RoutedBusSlot { get; }
    }
}
