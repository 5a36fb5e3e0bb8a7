/*
 * Room color contract covering name, default, fault and warning colors, a background brush with an
 * update event, and physical and logical error states. Error state logic is held as a list of
 * IDeviceStateLogic, a list of colors and deserialized logic instances that
 * UpdateWithDeseriliazedData works from. UpdateErrorState takes a logic object plus an index, and
 * CurrentDeviceLogicErrorIndex exposes an index. The model handles mode-entered and mode-left
 * messages, serializes through ILinqXml and is disposable.
 */
using System;
using System.Collections.Generic;
using Brush = System.Windows.Media.Brush;
using System.Drawing;
using Foundation.Interfaces.Controls;

namespace Foundation.Interfaces
{

	public interface IRoomColorModel : ILinqXml, IDisposable, IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>
	{
		IRoomModel ParentRoom { get; }

		event RoomColorUpdatedHandler RoomBackgroundColorUpdated;

	  Color RoomNameColor { get; set; }

	  Color DefaultColor { get; set; }

		void UpdateErrorState(IDeviceStateLogic deviceStateLogic, int errorStateIndex);

		void UpdateWithDeseriliazedData();

		void StateIndicationDeviceStateChanged();

		Color DeviceFaultColor { get; }

		Color DeviceWarningColor { get; }

		List<Color> ErrorStateLogicColors { get; }

		List<IDeserializedDeviceStateLogic> DeserializedDeviceStateLogicInstances { get; }

		List<IDeviceStateLogic> ErrorStateLogic { get; }

		Brush RoomBackGroundColor { get; }

		PhysicalErrorState PhysicalState { get; }

		LogicalErrorState LogicalState { get; }

		int CurrentDeviceLogicErrorIndex { get; }

		/// <summary>
		/// this is the mechanism used to communicate the height of room
		/// element back to the roomElementHeight property for PropertyGrid control
		/// </summary>
		double ActualRoomHeight { get; set; }
	}
}
