using System.Management;

namespace Foundation
{
	/// <summary>
	/// Process-wide static state. Server and performance-manager modes exclude each other.
	/// </summary>
	public class ApplicationState
	{
		private static bool _isTimeZoneChanging;
		private static bool _server;
		private static bool _performanceManager;
		private static int _safeModeCount;
		private static bool _isVirtual;
		private static bool _isVirtualDetermined;


		public static bool IsTimeZoneChanging
		{
			// Reads false outside server mode, whatever value was set.
			get { return IsServer && _isTimeZoneChanging; }
			set { _isTimeZoneChanging = value; }
		}

		public static bool IsServer
		{
			get { return _server; }
		}

		public static bool IsPerformanceManager
		{
			get { return _performanceManager; }
		}

		/// <summary>
		/// Clears server mode.
		/// </summary>
		public static void SetPerformanceManager()
		{
			_performanceManager = true;
			_server = false;
		}

		/// <summary>
		/// Clears performance-manager mode.
		/// </summary>
		public static void SetServer()
		{
			_server = true;
			_performanceManager = false;
		}

		public static int ExitCode { get; set; }

		// signify that we want to run a venue online when the UI is launched.
		public static bool OnlineRunVenue { get; set; }

		//set/get to enter or exit safe mode where no sending or reading the DSP is not allowed.
		public static bool SafeMode { get { return _safeModeCount > 0; } set { if (value) _safeModeCount++; else _safeModeCount--; } }

		/// <summary>
		/// Queried through WMI once, on first read. The result is cached even if it is false.
		/// </summary>
		public static bool IsVirtual
		{
			get
			{
				// If we haven't computed this bool then do so
				if (!_isVirtualDetermined)
				{
					// Set before the query, so a query that throws is not retried and the value
					// stays false.
					_isVirtualDetermined = true;
					using (var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
					{
						using (ManagementObjectCollection information = searcher.Get())
						{
							foreach (ManagementBaseObject obj in information)
							{
								// Throws if Manufacturer or Model is null.
								string manufacturer = obj["Manufacturer"].ToString().ToLower();
								if ((manufacturer == "microsoft corporation" && obj["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
									|| (manufacturer.Contains("vmware"))
									|| (obj["Model"].ToString() == "VirtualBox"))
								{
									_isVirtual = true;
									break;
								}
							}
						}
					}
				}
				return _isVirtual;
			}
		}
	}
}
