using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A master control panel type: the assembly class that builds the panel, the command that
    /// creates it, and the node types it supports.
    /// </summary>
    public class MasterControlPanelType : IMasterControlPanelType
    {
        public string AssemblyClassName { get; set; }
        public ICommand CreateCommand { get; set; }
        public string DllName { get; set; }
        public string Name { get; set; }
        public PanelGenus PanelGenus { get; set; }
        public List<ushort> SupportedNodes { get; set; } = new List<ushort>();
    }
}
