using System.Windows;
using System.Windows.Controls;

namespace Explorer.Views
{
    /// <summary>
    /// Interaction logic for MoveLinkDialogView.xaml
    /// </summary>
    public partial class MoveLinkDialogView : Window
    {
        public MoveLinkDialogView()
        {
        }
    }
}
