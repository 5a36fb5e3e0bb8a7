/*
 * Names the tool windows and declares a factory that builds forms and device addressers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Utilities;

namespace Foundation.Interfaces.Factories
{
    public enum Tools
    {
        Scheduler,
        VenueRecall,
        LogicRules,
        FirmwareUpdate,
        /// <summary>
        /// FirmwareUpdateTool and FirmwareUpdateGui both equal FirmwareUpdate, so they compare
        /// equal and cannot be separate switch cases.
        /// </summary>
        FirmwareUpdateTool = FirmwareUpdate,
        FirmwareUpdateGui = FirmwareUpdate,
    }

	public interface IFormFactory
	{
		Form Create(Tools type);
		Device.IDeviceAddresser Create(List<UInt16> address);
		Device.ISingleAddresser Create();
	}
}
