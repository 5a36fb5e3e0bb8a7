/*
 * Recalls a venue preset chosen by its 16-bit preset number.
 */
using Foundation.Interfaces.Venue;
using System;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces.Storage
{
	public interface IVenuePresetRecallService
	{
		void RecallVenuePreset(UInt16 presetNum);
	}
}
