/*
 * On Loaded, reads DataContext as IRackOrSpeakerCollectionViewModel, gives ccv that model and this
 * view, refreshes ccv, and then asks the view model to update circuiting.
 */
using System.Windows;
using System.Windows.Controls;
using PMComponents.Interfaces;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for PMArrayView.xaml
    /// </summary>
    public partial class PMArrayView : UserControl
    {
        public PMArrayView()
        {
            InitializeComponent();
            Loaded += Control_Loaded;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            IRackOrSpeakerCollectionViewModel viewModel = DataContext as IRackOrSpeakerCollectionViewModel;
            ccv.ParentModel = viewModel.Model;
            ccv.ParentView = this;
            ccv.Refresh();
            viewModel.UpdateCircuiting();
        }
    }
}
