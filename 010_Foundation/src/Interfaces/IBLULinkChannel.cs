/*
 * Contract for a BLULink channel: it ties a bus slot to a bus and a parent connector, reports
 * routing state through an event and property notifications, and supports XML, disposal and
 * deletion.
 */
using System;
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IBLULinkChannel : INotifyPropertyChanged, IDisposable, ILinqXml, IDeclone
    {
        event RoutingStateChanged RoutingStateChangedEvent;
        IBLULinkBusSlot BusSlot { get; set; }
        bool InUse { get; }
        ushort Id { get; }
        string Name { get; set; }
        string RoutingState { get; set; }
        IBLUConnector ParentConnector { get; }
        IBLULinkBus Bus { get; set; }
        string TxChannelName { get; set; }
        void RefreshView();
        void Delete();
    }
}
