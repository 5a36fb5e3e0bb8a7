using System.Windows;

namespace ControlPanels
{
    public partial class CreateLinkToPanelView
    {
    }
}
