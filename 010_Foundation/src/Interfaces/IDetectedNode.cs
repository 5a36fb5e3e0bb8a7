using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
	/// <summary>
	/// A device found on the network, with its identity, address, attributes and access state.
	/// </summary>
	public interface IDetectedNode
	{
		ushort ClassID { get; }
		string ClassName { get; }
		enDeviceState DeviceState { get; }

		GUID_BLOCK_TYPE Guid { get; }
		/// <summary>
		/// Held as raw bytes.
		/// </summary>
		byte[] AdminPassword { get; }

		string	Name			{ get; }

		INetInfo NetInfo { get; }
		ushort NodeAddress { get; }

		GUID_BLOCK_TYPE SerialNumber { get; }
		string SoftwareVersion { get; }
		VenueData VenueData { get; }
		IProductInfo		ProductInfo { get; }

		IVenueElementKey Key { get; }

		/// <summary>
		/// The box and container numbers are split into high and low digits.
		/// </summary>
		int BoxNumHighDigit { get; }
		int BoxNumLowDigit { get; }
		int ContainerNumHighDigit { get; }
		int ContainerNumLowDigit { get; }

		IEnumerable<ATTRIB_DATA> Attributes { get; }
		/// <summary>
		/// Looks up one attribute by its id.
		/// </summary>
		ATTRIB_DATA GetAttribute(ushort attrID);

		bool IsAccessControlled { get;}

		/// <summary>
		/// The card type in each IO card slot as the device reports it (null for an empty
		/// slot); null when the device has no IO cards.
		/// </summary>
		KnownProcessingObjectTypes?[] GetIOCardData();

	}
}
