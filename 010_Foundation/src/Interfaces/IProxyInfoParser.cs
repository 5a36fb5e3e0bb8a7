using System.Collections.Generic;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Represents the info of a proxy consisting of an IP address and a boolean flag specifying whether is active or not.
	/// </summary>
	public interface IProxyInfo
	{
		/// <summary>
		/// Gets or sets the IP address and the port delimited by a colon.
		/// </summary>
		string IPAddressWithPort { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the IP address associated with this proxy info is active or not.
		/// </summary>
		bool IsActive { get; set; }
	}

	/// <summary>
	/// Represents an object that is able to encode or decode a list of proxy IP address and flag pairs to/from a list of storage-friendly strings.
	/// </summary>
	public interface IProxyInfoParser
	{
		/// <summary>
		/// Decodes stored strings into proxy entries and returns an int result; msg carries the
		/// message text for the caller.
		/// </summary>
		int ParseProxyInfo(List<string> proxyInfo, out string msg);

		/// <summary>
		/// Encodes the current proxy entries into strings that can be stored.
		/// </summary>
		List<string> GenerateProxyInfo();
	}
}
