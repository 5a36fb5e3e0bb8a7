/*
 * Keeps the Infragistics OutlookBar's selected group on a visible group, and passes Loaded events
 * from the bar, scroll viewer and list view to the AddAmplifiersViewModel. That view model is read
 * from DataContext by a direct cast, so DataContext must already be that type when any Loaded
 * event fires.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.OutlookBar;
using PMComponents.ViewModels;
using Infragistics.Windows.Controls;

namespace PMComponents.Views
{
    public partial class AddAmplifiersView : UserControl
    {
        public AddAmplifiersView()
        {
            InitializeComponent();
        }

        void OutlookBarGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UIElement.VisibilityProperty.Name)
            {
                // When the selected group is missing or hidden, the first visible group is chosen
                // instead. If no group is visible, FirstOrDefault gives null and the selection is
                // cleared.
                if (deviceGroupBar.SelectedGroup == null || deviceGroupBar.SelectedGroup.Visibility != Visibility.Visible)
                {
                    deviceGroupBar.SelectedGroup = deviceGroupBar.Groups.FirstOrDefault(x => x.Visibility == Visibility.Visible);
                }
            }
        }

        void OutlookBar_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddAmplifiersViewModel)DataContext).OnOutlookBarLoaded(e);
        }

        void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddAmplifiersViewModel)DataContext).AddAmpsScrollViewerLoaded(e);
        }

        void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddAmplifiersViewModel)DataContext).AddAmpsListViewLoaded(e);
        }
    }
}
