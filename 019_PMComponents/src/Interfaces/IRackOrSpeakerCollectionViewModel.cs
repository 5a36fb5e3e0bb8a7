/*
 * Contract for rack or speaker collections organised as stacks of slots. TryGetItemPosition
 * reports success through its bool result and passes the stack, slot and position back through its
 * ref arguments.
 */
using System.Collections.Generic;
using Foundation.Interfaces;
using Storage.Interfaces;

namespace PMComponents.Interfaces
{
    public interface IRackOrSpeakerCollectionViewModel
    {
        string Name { get; set; }
        ushort StackCount { get; }
        int GetSlotCount(int stack);
        bool TryGetItemPosition(IVenueItem itemToFind, ref int stack, ref int slot, ref int position);
        List<IVenueObject> ContainedDeviceVMs { get; }
        void UpdateCircuiting();
        INodeCollection Model { get; }
        IPMCircuitModel CircuitModel { get; }
    }
}
