using System;
using System.Runtime.InteropServices;

namespace Foundation
{
	/// <summary>
	/// Reads how long the user has been idle, from the last keyboard or mouse input. It has only
	/// static members and cannot be instantiated.
	/// </summary>
	public class ActivityMonitor
	{
		// use a private struct to store the last input time.
		[StructLayout(LayoutKind.Sequential)]
		private struct LASTINPUTINFO
		{
			[MarshalAs(UnmanagedType.U4)]
			public uint cbSize;
			[MarshalAs(UnmanagedType.U4)]
			public uint dwTime;

			/// <summary>
			/// The size is computed once here, but GetIdleTimeInSeconds sets cbSize from
			/// Marshal.SizeOf on its own instance.
			/// </summary>
			public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
		}

		/// The GetLastInputInfo function retrieves the time of the last input event.
		///If the function succeeds, the return value is true.
		///If the function fails, the return value is false. To get extended error information, call GetLastError. 
		[DllImport("user32.dll")]
		private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

		private ActivityMonitor()
		{
		}

		/// Get the Last input time in seconds
		public static long GetIdleTimeInSeconds()
		{
			//Environment.TickCount returns a 32bit (2^31) integer, meaning it will rollover after 49.7 days.
			//Calculations work even over the TickCount.MaxValue boundary because we are using unsigned integers
			//where results are wrapped if they exceed uint.MaxValue
			uint idleSeconds = 0;
			LASTINPUTINFO lastInPut = new LASTINPUTINFO();
			// GetLastInputInfo requires cbSize to be set before the call.
			lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
			lastInPut.dwTime = 0;

			uint envTicks = (uint)Environment.TickCount;

			if (GetLastInputInfo(ref lastInPut))
			{
				var lastInputTick = lastInPut.dwTime;

				// Unsigned subtraction wraps across the tick rollover. For example, envTicks 5 and
				// lastInputTick 4294967291 give 10 ticks.
				idleSeconds = envTicks - lastInputTick;
			}

			// Ticks are milliseconds, so 2500 becomes 2 seconds. If the call fails, the result is
			// 0.
			return (idleSeconds > 0 ? (idleSeconds/1000) : 0);
		}
	}
}
