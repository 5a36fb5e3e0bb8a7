using System.Windows;
using System.Windows.Controls;

namespace Explorer.Views
{
    /// <summary>
    /// Interaction logic for OnlineDevicesToolboxView
    /// </summary>
    public partial class OnlineDevicesToolboxView : UserControl
    {
        public OnlineDevicesToolboxView()
        {
        }
    }
}
