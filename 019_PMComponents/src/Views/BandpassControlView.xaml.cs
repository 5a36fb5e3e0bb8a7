/*
 * A button-based view built around the BandpassControlViewModel given to its constructor. It
 * forwards drag-over, preview mouse move, preview mouse down and click events to that view model.
 * Double clicks and polarity clicks are marked handled, so their routed events go no further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for BandpassControlView.xaml
    /// </summary>
    public partial class BandpassControlView : Button
    {
        public BandpassControlViewModel BPViewModel { get; set; }

        public BandpassControlView(BandpassControlViewModel viewModel)
        {
            // The view model is stored and assigned to DataContext before InitializeComponent, so
            // it is already in place when the XAML is loaded.
            BPViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void BandpassControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Control_DragOver(object sender, DragEventArgs e)
        {
            BPViewModel.PreviewDragOverHandler(e);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            BPViewModel.PreviewMouseMoveHandler(sender, e);
        }

        private void OnPreviewMouseDown(object sender, MouseEventArgs e)
        {
            BPViewModel.PreviewMouseDownHandler(sender, e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            BPViewModel.OnClick();
        }

        /// <summary>
        /// Marking the click handled stops the routed event here, so it does not keep bubbling to
        /// ancestors.
        /// </summary>
        private void PolarityClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
