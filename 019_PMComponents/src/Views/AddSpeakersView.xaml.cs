/*
 * Keeps the Speakers OutlookBar's selected group on a visible group, and passes Loaded events and
 * delete-button clicks to the AddSpeakersViewModel. The handlers cast DataContext directly, so any
 * other DataContext type throws InvalidCastException as soon as one of them fires.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;
using Infragistics.Windows.OutlookBar;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    public partial class AddSpeakersView : UserControl
    {
        public AddSpeakersView()
        {
            InitializeComponent();
        }

        void OutlookBarGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UIElement.VisibilityProperty.Name)
            {
                // The selection moves only when the current group is null or hidden, and it moves
                // to the first visible group. For example, with groups A (hidden), B and C, hiding
                // the selected C selects B. If none is visible the selection becomes null.
                if (Speakers.SelectedGroup == null || Speakers.SelectedGroup.Visibility != Visibility.Visible)
                {
                    Speakers.SelectedGroup = Speakers.Groups.FirstOrDefault(x => x.Visibility == Visibility.Visible);
                }
            }
        }

        void OutlookBar_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddSpeakersViewModel)DataContext).OnOutlookBarLoaded(e);
        }

        void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddSpeakersViewModel)DataContext).GenericSpeakersScrollViewerLoaded(e);
        }

        void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddSpeakersViewModel)DataContext).GenericSpeakersListViewLoaded(e);
        }

        /// <summary>
        /// The original sender goes to the view model too, so it can tell which item's button was
        /// clicked.
        /// </summary>
        void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ((AddSpeakersViewModel)DataContext).DeleteGenericSpeakerButton_Click(sender, e);
        }
    }
}
