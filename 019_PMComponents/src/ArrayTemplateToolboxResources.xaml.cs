/*
 * Code-behind for a WPF ResourceDictionary whose constructor is empty and does not call
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PMComponents
{
    /// <summary>
    /// Interaction logic for ArrayTemplateToolboxResources.xaml
    /// </summary>
    public partial class ArrayTemplateToolboxResources : ResourceDictionary
    {
        public ArrayTemplateToolboxResources()
        {
        }
    }
}
