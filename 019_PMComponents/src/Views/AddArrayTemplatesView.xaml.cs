/*
 * Code-behind for a UserControl view whose constructor is empty and does not call
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Storage;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for AddArrayTemplatesView.xaml
    /// </summary>
    public partial class AddArrayTemplatesView : UserControl
    {
        public AddArrayTemplatesView()
        {
        }
    }
}
