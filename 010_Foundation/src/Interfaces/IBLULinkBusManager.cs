/*
 * Manages the list of BLU link buses and the selected bus, with add, remove, rename and lookup by
 * id. Adding, removing and renaming each have their own event taking the affected bus. It also
 * keeps a bus creation counter and checks whether the bus state allows going online.
 */
using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    public delegate void BLuLinkBusDelegate(IBLULinkBus link);

    public interface IBLULinkBusManager : IStreamXml, IHaveDefaultState, IDependency
    {
        event BLuLinkBusDelegate BLuLinkBusAdded;
        event BLuLinkBusDelegate BLuLinkBusRemoved;
        event BLuLinkBusDelegate BLuLinkBusNameChanged;
        ObservableCollection<IBLULinkBus> BluLinkBusList { get; }
        ushort BusCreationCounter { get; set; }
        IBLULinkBus SelectedBluLinkBus { get; set; }
        void AddBluLinkBus(IBLULinkBus newBus);
        void RemoveBluLinkBus(IBLULinkBus removeBus);
        void RenameBluLinkBus(IBLULinkBus renamedBus);
        IBLULinkBus GetBusById(ushort id);
        bool CanGoOnlineBusState(bool showWarnings);
    }
}
