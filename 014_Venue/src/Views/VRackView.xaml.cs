using System.Windows.Controls;

namespace Venue.Views
{
    /// <summary>
    /// The view of a virtual rack (VRackViewModel), shown inside the placed rack's view: each slot
    /// holds the view of the device in it.
    /// </summary>
    public partial class VRackView : UserControl
    {
        public VRackView()
        {
            InitializeComponent();
        }
    }
}
