/*
 * BLU link bus with an id, a name, observable slot and device collections, slot lookup by id, and
 * a Clone and Declone pair. GetEmptySlots checks receivers unless passed false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    public interface IBLULinkBus : ILinqXml, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        ushort Id { get; set; }
        string Name { get; set; }
        ObservableCollection<IBLULinkBusSlot> BusSlots { get; }
        ObservableCollection<INode> DevicesOnBus { get; set; }
        IBLULinkBusSlot GetBusSlotByID(ushort id);
        object Clone();
        void Declone(object clonedObject);
        IList<IBLULinkBusSlot> GetEmptySlots(bool ofRecevier = true);
    }
}
