/*
 * Describes a master control panel type: its name, DLL and assembly class name strings, a create
 * command, its PanelGenus, and a list of supported ushort node values.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Foundation.Interfaces
{
    public interface IMasterControlPanelType
    {
        string AssemblyClassName { get; set; }
        ICommand CreateCommand { get; set; }
        string DllName { get; set; }
        string Name { get; set; }
        PanelGenus PanelGenus { get; set; }
        List<ushort> SupportedNodes { get; set; }
    }
}
