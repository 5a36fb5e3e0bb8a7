/*
 * Readdress user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlPanels.Views
{
    public partial class PanelReaddressView : UserControl
    {
        public PanelReaddressView()
        {
            InitializeComponent();
        }
    }
}
