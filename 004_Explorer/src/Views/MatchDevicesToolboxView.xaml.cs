using System.Windows;
using System.Windows.Controls;

namespace Explorer.Views
{
    /// <summary>
    /// Interaction logic for MatchDevicesToolboxView
    /// </summary>
    public partial class MatchDevicesToolboxView : UserControl
    {
        public MatchDevicesToolboxView()
        {
        }
    }
}
