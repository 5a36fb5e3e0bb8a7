namespace Utilities
{
    /// <summary>
    /// How a device file load treats a device name that differs from the file's. A load of
    /// several devices offers "apply to all" and clears FirstTimeForGroup after the first device;
    /// a bulk import switches the check off (None). ResetDefaultSettings restores the defaults
    /// when the load ends.
    /// </summary>
    public static class VerifyNameChange
    {
        public enum NameChangeType
        {
            None,
            Ask
        }

        public static NameChangeType NameChangeSetting = NameChangeType.Ask;

        public static bool EnableApplyToAll;

        public static bool FirstTimeForGroup = true;

        public static void ResetDefaultSettings()
        {
            NameChangeSetting = NameChangeType.Ask;
            EnableApplyToAll = false;
            FirstTimeForGroup = true;
        }
    }
}
