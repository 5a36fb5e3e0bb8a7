namespace ControlPanels
{
    /// <summary>
    /// Used to filter device commands
    /// </summary>
    public enum DeviceCommandFilter
    {
        /// <summary>
        /// Select the command
        /// </summary>
        Pass = 0,
        /// <summary>
        /// Device must be idle
        /// </summary>
        Idle = 1,
        /// <summary>
        /// Device must be online
        /// </summary>
        Online = (1 << 1),
        /// <summary>
        /// Device must be locked
        /// </summary>
        Locked = (1 << 2),
        /// <summary>
        /// Device must be unlocked
        /// </summary>
        Unlocked = (1 << 3),
        /// <summary>
        /// Device must not be a RALRAREX device
        /// </summary>
        NotRalrarexDevice = (1 << 4),
        /// <summary>
        /// Device must support Mute
        /// </summary>
        SupportsMute = (1 << 5),
        /// <summary>
        /// Device must support device files
        /// </summary>
        SupportsDeviceFiles = (1 << 6),
        /// <summary>
        /// Device must support custom monitor panel
        /// </summary>
        SupportsCustomMonitorPanel = (1 << 7),
        /// <summary>
        /// User must be allowed to save the device
        /// </summary>
        AllowedToSaveDevice = (1 << 8),
        /// <summary>
        /// User must be allowed to load the device
        /// </summary>
        AllowedToLoadDevice = (1 << 9),
        /// <summary>
        /// Front panel must be locked
        /// </summary>
        FrontPanelLocked = (1 << 10),
        /// <summary>
        /// Front panel must be unlocked
        /// </summary>
        FrontPanelUnlocked = (1 << 11),
        /// <summary>
        /// Device must have at least one master panel
        /// </summary>
        HasMasterPanels = (1 << 12),
        /// <summary>
        /// Device can have master panels added
        /// </summary>
        CanAddMasterPanels = (1 << 13),
        /// <summary>
        /// Device can have master monitor panel added
        /// </summary>
        CanAddMasterMonitorPanels = (1 << 14),
        /// <summary>
        /// Device must have one or more a master panels that can be
        /// removed
        /// </summary>
        HasMasterPanelsThatCanBeRemoved = (1 << 15),
        /// <summary>
        /// Device must not be an VELROVEL device
        /// </summary>
        NotVELROVELDevice = (1 << 16),
        /// <summary>
        /// Device must support AVB
        /// </summary>
        SupportsAVB = (1 << 17),
        /// <summary>
        /// Device must not be a PCM device
        /// </summary>
        NotPCMDevice = (1 << 18),
        /// <summary>
        /// All flags set
        /// </summary>
        AllFlags = 0x7FFFF
    }
}
