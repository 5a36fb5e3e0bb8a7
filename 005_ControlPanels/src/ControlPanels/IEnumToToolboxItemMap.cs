using System;
using System.Drawing.Design;

namespace ControlPanels
{
    /// <summary>
    /// Finds the toolbox item of a kind of droppable control.
    /// </summary>
    public interface IEnumToToolboxItemMap
    {
        ToolboxItem GetToolboxItem(Enum type);
    }
}
