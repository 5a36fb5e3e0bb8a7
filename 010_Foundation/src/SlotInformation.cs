/*
 * Mutable pair of a slot number and the node assigned to it; the constructor sets both, and the
 * properties can change either.
 */
using System.Windows;
using Foundation.Interfaces.VELROVEL;

namespace Foundation
{
	public class SlotInformation : ISlotInformation
	{
		private int _slot;
		private IAKG4Node _device;

		public SlotInformation(int slot, IAKG4Node device)
		{
			_slot = slot;
			_device = device;
		}

		public int Slot
		{
			get
			{
				return _slot;
			}
			set
			{
				_slot = value;
			}
		}

		public IAKG4Node Device
		{
			get
			{
				return _device;
			}
			set
			{
				_device = value;
			}
		}
	}
}
