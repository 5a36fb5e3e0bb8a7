namespace Foundation
{
    /// <summary>
    /// The GUI functions a session user can be allowed or denied. The values run from zero without
    /// gaps: a user keeps one flag per function, indexed by value, and AccessControlInfo names them.
    /// </summary>
    public enum GuiFunctionIndexes
    {
        ApplicationMenu,
        FileOpen,
        FileSave,
        CanOpenDeviceFile,
        OptionsChange,
        DisplayRibbonExpanded,
        MaximizeWindow,
        ShowControlBox,
        EnterFullScreenMode,
        EnterNavigationPane,
        NetworkMenu,
        NetworkOperation,
        NetworkRelatedChanges,
        AccessNetworkUtilities,
        EventLogRelatedChanges,
        EditVenue,
        NewRoom,
        CreateRoom,
        AddNodes,
        AddRemoveDevices,
        AllowAddingDevices,
        AddressAndDatabase,
        EditArrayProps,
        EditSystemIOConfig,
        EditDeviceSampleRateEnable,
        VENUE_MODIFYDEVICEINFO,
        VENUE_REMOVESURFACEOBJECT,
        DeviceTab,
        ModeViewArrayConfiguration,
        AdvancedState,
        Control_Object_Miscellaneous,
        TurnOnControlPanel,
        VIEW_AUDIO_DEVICE_CONTROLS,
        Funct_2003_AccessDevices,
        Funct_2011_DevicePanelAccessAndEdit,
        RUN_MODE,
        SETUP_MODE,
        REHEARSAL_MODE,
        SERVICE_MODE,
        MAINTENANCE_MODE,
        ONLINE_VALIDATION,
    }
}
