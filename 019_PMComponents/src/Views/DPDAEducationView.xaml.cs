using System.Windows;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for DPDAEducationView.xaml
    /// </summary>
    public partial class DPDAEducationView : Window
    {
    }
}
