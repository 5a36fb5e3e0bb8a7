/*
 * Saves a design file stream under a name to the network, can cancel, and exposes a settable
 * Action for completion notification.
 */
using System;
using System.IO;

namespace Foundation.Interfaces
{
	public interface INetworkVenueFileWriter : IDisposable
	{
        void SaveVenueFileToNetwork(Stream designFile, string designFileName);
		void CancelSaveVenueFileToNetwork();

		Action CompletionNotification { get; set; }
	}
}
