/*
 * Loads one venue file from the network by node header, can cancel, and exposes an Action for
 * completion notification.
 */
using System;

namespace Foundation.Interfaces
{
	public interface INetworkVenueFileReader : IDisposable
	{
        void LoadVenueFileFromNetwork(DesignFileNodeHeader nodeHeader);
		void CancelLoadVenueFileFromNetwork();

		Action CompletionNotification { get; set; }
	}
}
