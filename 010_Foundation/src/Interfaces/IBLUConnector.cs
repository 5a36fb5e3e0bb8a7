/*
 * BLU connector contract combining wiring, logic, movement, XML and serialization interfaces,
 * adding a BLU link channel, a settable view model, original and signal names, and a rename
 * operation.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IBLUConnector : IWireDock, ILogicConnector, IConnector, IVectorMovable, 
        IWiringObjectBase, System.ComponentModel.INotifyPropertyChanged, ILinqXml, IDisposable, 
        System.Runtime.Serialization.ISerializable, IHaveKey<IVenueElementKey>,INeedContext<IWirableObject>
    {
        IBLULinkChannel BLUChannel { get; }
		IWirableViewModel ViewModel { get; set; }
        string OriginalName { get; }

		string SignalName { get; set; }
		
		void RenameConnector();
    }
}
