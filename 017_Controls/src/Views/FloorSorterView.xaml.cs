using System.Windows;
using System.Windows.Controls;

namespace Controls.Views
{
    /// <summary>
    /// Interaction logic for FloorSorterView.xaml
    /// </summary>
    public partial class FloorSorterView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public FloorSorterView()
        {
            InitializeComponent();
        }
    }
}
