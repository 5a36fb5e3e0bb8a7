/*
 * Keeps a set of associated device channels, adds or removes them as lists, and receives selection
 * and new-file events through Caliburn.Micro IHandle.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Events;
using System.Windows;

namespace Foundation.Interfaces.Venue
{
	public interface IAssociateAmplifierChannels : IHandle<SelectionEvent>, IHandle<FileNewEvent>, IHaveDisplayName
	{
		void AddChannels(List<IDeviceChannelData> associatedChannels);
		void RemoveChannels(List<IDeviceChannelData> removableChannels);
		void UpdateChannels();

	}
}
