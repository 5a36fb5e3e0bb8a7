/*
 * Window code-behind that passes its control events to the ArrayConfigurationViewModel in
 * DataContext. On load it starts the view model's data load and selects the first rack template
 * preview. Content rendering sets a flag on the view model. Template, wiring mode and combo
 * selection changes call the view model first and then UpdateBindings, so the images and combos
 * re-read the values the view model just changed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for ArrayConfigurationView.xaml
    /// </summary>
    public partial class ArrayConfigurationView
    {
        public ArrayConfigurationView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VM.DataLoaded();
            LbRackTemplatesPreview.SelectedIndex = 0;
        }

        /// <summary>
        /// Evaluated on each access. Every handler needs DataContext to be an
        /// ArrayConfigurationViewModel, because another type gives null here.
        /// </summary>
        private ArrayConfigurationViewModel VM
        {
            get{ return DataContext as ArrayConfigurationViewModel; }
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VM.TextPreviewLeftMouseDown();
        }

        private void BasicTabItem_Selected(object sender, RoutedEventArgs e)
        {
            TabItem ti = sender as TabItem;
            if (ti != null)
                ti.Focus();
        }

        private void RackTemplateCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.RackTemplateSelectionChanged(sender, e);
            UpdateBindings();
        }

        private void SubTemplateCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.SubTemplateSelectionChanged(sender, e);
            UpdateBindings();
        }

        public void RackTemplatePreview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.RackTemplatePreviewSelectionChanged();
        }

        private void WiringMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.WiringModeSelectionChanged(e);
            UpdateBindings();
        }

        private void UpdateBindingsHandler(object sender, RoutedEventArgs e)
        {
            VM.FireChangeNotifications();
            UpdateBindings();
        }

        private void ComboSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            VM.ComboSelectionChange();
            // After the view model handles the combo change, the preview list goes back to its
            // first entry, as it does at load.
            LbRackTemplatesPreview.SelectedIndex = 0;
            UpdateBindings();
        }

        /// <summary>
        /// Pushes current source values into both preview images and both wiring mode combos. It
        /// does nothing until the window is loaded, so selection events raised earlier are ignored
        /// here.
        /// </summary>
        private void UpdateBindings()
        {
            if (IsLoaded)
            {
                RackTemplatePreviewImage.GetBindingExpression(Image.SourceProperty).UpdateTarget();
                SubTemplatePreview.GetBindingExpression(Image.SourceProperty).UpdateTarget();
                WiringModeCombo.GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
                SubWiringModeCombo.GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
            }
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            VM.IsWindowRendered = true;
        }
    }
}
