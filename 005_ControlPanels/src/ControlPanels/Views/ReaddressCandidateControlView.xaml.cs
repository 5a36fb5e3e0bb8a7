using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace ControlPanels.Views
{
    /// <summary>
    /// Interaction logic for ReaddressCandidateControlView.xaml
    /// </summary>
    public partial class ReaddressCandidateControlView : UserControl
    {
        public ReaddressCandidateControlView()
        {
            InitializeComponent();
            // Any selection made in the review grid is cleared immediately, so the grid is display
            // only.
            ReviewGrid.SelectionChanged += ReviewGrid_SelectionChanged;
        }

        // No grid selections in the review grid, please.
        void ReviewGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ReviewGrid.UnselectAll();
            ReviewGrid.UnselectAllCells();
        }
    }
}
