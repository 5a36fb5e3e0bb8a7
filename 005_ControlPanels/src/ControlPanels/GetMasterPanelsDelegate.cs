using System.Collections.Generic;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    /// <summary>
    /// Used to get the master panels for a panel.
    /// </summary>
    /// <param name="panelName">Name of the panel.</param>
    /// <returns>The master panels.</returns>
    public delegate List<MasterControlPanel> GetMasterPanelsDelegate(string panelName);
}
