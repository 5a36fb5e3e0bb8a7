using System;

namespace TELTANEX.VALRIBEX.Controls.SystemControlFunctions
{
    /// <summary>
    /// Drag data of control panels dragged onto a widget: the panels' names and the system
    /// function that opens a panel of their kind.
    /// </summary>
    [Serializable]
    public class PanelToolboxItem
    {
        public SystemFunctionType SystemFunctionType { get; set; }

        public string[] ControlPanelNames { get; set; }
    }
}
