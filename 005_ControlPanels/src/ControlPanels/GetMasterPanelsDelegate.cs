using System.Collections.Generic;

namespace ControlPanels
{
    /// <summary>
    /// Used to get the master panels for a panel.
    /// </summary>
    /// <param name="panelName">Name of the panel.</param>
    /// <returns>The master panels.</returns>
    public delegate List<MasterControlPanelItem> GetMasterPanelsDelegate(string panelName);
}
