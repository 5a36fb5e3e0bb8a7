using System.Windows.Controls;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for MasterDelayView.xaml
    /// </summary>
    public partial class MasterDelayView : UserControl
    {
        /// <summary>
        /// Holds only the spinner and buttons declared in the XAML.
        /// </summary>
        public MasterDelayView()
        {
            InitializeComponent();
        }
    }
}
