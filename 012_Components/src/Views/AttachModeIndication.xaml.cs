/*
 * Code-behind for a user control that only loads its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Components.Views
{
    public partial class AttachModeIndication : UserControl
    {
        public AttachModeIndication()
        {
            InitializeComponent();
        }
    }
}
