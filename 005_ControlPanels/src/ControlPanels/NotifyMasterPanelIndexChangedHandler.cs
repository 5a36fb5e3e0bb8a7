namespace ControlPanels
{
    /// <summary>
    /// This code is executed when a master panel index changes.
    /// This updates the device/subconfig designer GUI.
    /// </summary>
    /// <param name="panelName">Panel that has changed.</param>
    /// <param name="index">index of panel change.</param>
    public delegate void NotifyMasterPanelIndexChangedHandler(string panelName, int index);
}
