using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// The services and preferences parts hand on through <see cref="TeltaNexApplication"/>.
    /// </summary>
    public static partial class TeltaNexApplication
    {
        /// <summary>
        /// The user's preferences, as the preferences container loaded them. The general and
        /// program settings views below are the same object.
        /// </summary>
        public static IPMPreferences PMPreferences { get; set; }

        public static IPreferences Preferences
        {
            get { return PMPreferences; }
        }

        public static IGeneralSettingsPreferences GeneralSettingsPreferences
        {
            get { return PMPreferences; }
        }

        public static IPropertiesGrid PropertyGrid { get; set; }

        public static IDisplayPanel IDisplayPanel { get; set; }

        public static IMasterPanelNotification MasterPanelNotification { get; set; }

        public static ICustomPanelNotification CustomPanelNotification { get; set; }

        public static ISystemFunctions SystemFunctions { get; set; }

        public static ILaunchPanelFunctions LaunchPanelFunctions { get; set; }
    }
}
