using System.Windows.Controls;

namespace Venue.Views
{
    /// <summary>
    /// One slot of a rack; drops onto a rack find their slot through this view.
    /// </summary>
    public partial class RackSlotView : UserControl
    {
        public RackSlotView()
        {
            InitializeComponent();
        }
    }
}
