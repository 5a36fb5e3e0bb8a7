using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// The panels assigned to a room or rack, as its property editor shows them.
    /// </summary>
    public class ContainerPanelEditorProperty : PanelEditorProperty
    {
    }
}
