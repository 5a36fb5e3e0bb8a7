using System.Windows;

namespace ControlPanels
{
    /// <summary>
    /// Interaction logic for PanelAssignmentView.xaml
    /// </summary>
    public partial class PanelAssignmentView : Window
    {
        public PanelAssignmentView()
        {
        }
    }
}
