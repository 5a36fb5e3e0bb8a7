/*
 * Code-behind for a user control that passes its master and circuit button clicks, with sender and
 * arguments, to the MasterDelayViewModel in DataContext. Both casts need DataContext to be that
 * type when a click arrives.
 */
using System.Windows;
using System.Windows.Controls;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for MasterDelayView.xaml
    /// </summary>
    public partial class MasterDelayView : UserControl
    {
        public MasterDelayView()
        {
            InitializeComponent();
        }

        void MasterButton_Click(object sender, RoutedEventArgs e)
        {
            ((MasterDelayViewModel)DataContext).MasterEnableClick(sender, e);
        }

        void CircuitButton_Click(object sender, RoutedEventArgs e)
        {
            ((MasterDelayViewModel)DataContext).CircuitEnableClick(sender, e);
        }
    }
}
