/*
 * A WPF dialog that shows a wrapped message above a "do not show again" check box and an OK
 * button. It sizes itself to its content and centres on its owner. The caller shows it and then
 * reads NeverShowAgain.
 */
namespace PMShell
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A message with an OK button and a "do not show this again" choice.
    /// </summary>
    public class UserMessageDialog : Window
    {
        private readonly CheckBox _neverShowAgain = new CheckBox { Content = "Do not show this message again", Margin = new Thickness(0, 12, 0, 0) };

        public UserMessageDialog(string message, string caption)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            // Setting DialogResult closes a window shown with ShowDialog. IsDefault lets the Enter
            // key press OK.
            ok.Click += (sender, e) => DialogResult = true;

            var panel = new StackPanel { Margin = new Thickness(12), MaxWidth = 420 };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(_neverShowAgain);
            panel.Children.Add(ok);
            Content = panel;
        }

        public bool NeverShowAgain
        {
            // IsChecked is nullable, and comparing it to true turns both unchecked and
            // indeterminate into false.
            get { return _neverShowAgain.IsChecked == true; }
        }
    }
}
