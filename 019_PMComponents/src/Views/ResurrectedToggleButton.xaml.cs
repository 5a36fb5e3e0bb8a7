/*
 * Toggle button that notifies the shared MuteMediator of a muting change whenever it is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for ResurrectedToggleButton.xaml
    /// </summary>
    public partial class ResurrectedToggleButton : ToggleButton
    {
        public ResurrectedToggleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire again each time the button re-enters the visual tree, and each time the
        /// mediator is notified.
        /// </summary>
        private void ToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            MuteMediator.Instance.MutingChange();
        }
    }
}
