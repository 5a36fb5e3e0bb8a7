using System;
using System.Collections.Generic;
using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Routing state of a bus slot, made from its transmitter and receiver assignments.
    /// </summary>
    public enum State
    {
        TransmitterAssigned,
        TransmitterNotAssigned,
        ReceiverWithTransmitter,    //This is the state achieved when a transmitter is assigned and connected to a receiver
        ReceiverWithoutTransmitter, //This state is acheived when a Transmitter is no longer assigned to an id that a Receiver was connected to
        TransmitterAndReceiverAssigned,  // This is the state acheived when a transmitter is assigned to an id that already has a receiver connected to it
        Ready
    }


    /// <summary>
    /// A BLU-LINK Bus Slot defines what was assigned to this busid along 
    /// with how many SignalNames we currently have, their DeviceName,
    /// ObjectName and type of object (Receiver/Transmitter)
    /// </summary>
    public interface IBLULinkBusSlot : IDisposable, ICloneable, IDeclone
    {
        /// <summary>
        /// Raised when the slot configuration changes, passing the slot itself.
        /// </summary>
        event SlotConfigurationChanged SlotConfigurationChangedEvent;
        ushort SlotId { get; }
        List<string> SignalNames { get; set; }
        IBLULinkBus ParentBus { get; }
        /// <summary>
        /// The Tx and Rx lists hold device names, devices, object names and connectors for each
        /// side.
        /// </summary>
        List<string> TxDevNames { get; }
        List<INode> TxDevices { get; }
        List<INode> RxDevices { get; }
        List<string> TxObjectNames { get; }
        List<string> RxDevNames { get; }
        List<string> RxObjectNames { get; }
        List<IWireDock> RxConnectors { get; set; }
        List<IWireDock> TxConnectors { get; set; }
        
        /// <summary>
        /// Display colours chosen from the routing state.
        /// </summary>
        Color BackgroundColor { get; }
        Color BackgroundAlternateColor { get; }
        State RoutingState { get; }

        /// <summary>
        /// Refreshes the slot display after its assignments change.
        /// </summary>
        void RefreshSlotDisplay();
        /// <summary>
        /// Clears every transmitter or every receiver from this slot.
        /// </summary>
        void ClearAllTransmitters();
        void ClearAllReceivers();
        /// <summary>
        /// Highlights the devices that receive from this slot; RemoveAllHighlightingFromReceivers
        /// undoes it.
        /// </summary>
        void HighLightAllReceivingDevice();
        void RemoveAllHighlightingFromReceivers();
    }
}
