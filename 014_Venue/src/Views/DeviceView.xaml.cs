using System.Windows.Controls;

namespace Venue.Views
{
    /// <summary>
    /// The view of a device view model (the device view models name it by UseView, the plain
    /// device view model by its name).
    /// </summary>
    public partial class DeviceView : UserControl
    {
        public DeviceView()
        {
            InitializeComponent();
        }
    }
}
