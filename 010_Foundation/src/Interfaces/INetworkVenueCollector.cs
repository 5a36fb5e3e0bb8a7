/*
 * Loads the list of venue files from the network, can cancel that load, and looks up a file's node
 * header by Guid through an out parameter.
 */
using System;

namespace Foundation.Interfaces
{
	public interface INetworkVenueCollector : IDisposable
	{
		void LoadVenueFileListFromNetwork();
		void CancelLoadVenueFileListFromNetwork();
        bool GetNodeHeader(Guid uniquer, out DesignFileNodeHeader nodeHeader);
    }
}
