/*
 * Settings holding fault, warning and error-state-logic colors that raise RoomColorChanged, can be
 * cloned and stream to and from XML.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Foundation.Interfaces
{

	public interface IRoomColorSettings : IHaveDefaultState, IDependency, IStreamXml, IDeclone, System.ICloneable
	{
		event RoomColorChangedHandler RoomColorChanged;

	   Color DeviceFaultColor { get; set; }

	   Color DeviceWarningColor { get; set; }

		List<Color> ErrorStateLogicColors { get; set; }
	}
}
