/*
 * Two contracts for readdressing devices: one handles a batch of addresses, the other a single
 * address.
 */
using System;
using System.Windows;
using Utilities;

namespace Foundation.Interfaces.Device
{
	public interface IDeviceAddresser
	{
		void Readdress();
		bool IsIpReaddress { get; set; }
	}

	public interface ISingleAddresser
	{
		string GetIPAddress(UInt16 address);
		void ReaddressHiQnet(UInt16 oldAddress, UInt16 newAddress);
	}
}
