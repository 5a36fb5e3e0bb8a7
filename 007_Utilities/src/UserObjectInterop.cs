using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Utilities
{
    /// <summary>
    /// Watches the program's count of Windows user objects (windows, menus, ...): Windows refuses
    /// new ones past a limit per process, so panels and devices are not opened when the count
    /// nears it.
    /// </summary>
    public static class UserObjectInterop
    {
        /// <summary>
        /// Below the 10000 user objects Windows allows a process, leaving room to close things.
        /// </summary>
        public const int SafeWindowsUserObjectLimit = 9000;

        private const uint GR_USEROBJECTS = 1;

        [DllImport("user32.dll")]
        private static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

        public static int GetUserObjectCount()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return (int)GetGuiResources(process.Handle, GR_USEROBJECTS);
            }
        }

        /// <summary>
        /// True while the count is below the safe limit; otherwise the user is warned.
        /// </summary>
        public static bool HaveAvailableUserResources()
        {
            if (GetUserObjectCount() <= SafeWindowsUserObjectLimit)
                return true;

            ShowWarningDialog();
            return false;
        }

        public static void ShowWarningDialog()
        {
            WPFMessageBox.Show("Windows Resources",
                "The program is close to the number of windows and controls Windows allows it. Close some panels before opening more.",
                WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
        }
    }
}
