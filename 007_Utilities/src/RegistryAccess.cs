using Microsoft.Win32;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// The program's settings under HKEY_CURRENT_USER\Software\[company]\[product].
    /// </summary>
    public static class RegistryAccess
    {
        public static string ApplicationKey
        {
            get { return @"Software\" + Application.CompanyName + @"\" + Application.ProductName; }
        }

        /// <summary>
        /// The value of the given name, or defaultValue when the key or value is missing.
        /// </summary>
        public static string GetStringRegistryValue(string name, string defaultValue)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ApplicationKey))
            {
                return key == null ? defaultValue : (key.GetValue(name, defaultValue) as string ?? defaultValue);
            }
        }

        public static void SetStringRegistryValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ApplicationKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The folder the program runs from, unless the settings name another.
        /// </summary>
        public static string GetInstallDirectory()
        {
            return GetStringRegistryValue("InstallDirectory", Application.StartupPath);
        }
    }
}
