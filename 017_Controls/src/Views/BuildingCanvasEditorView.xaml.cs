/*
 * Code-behind for a user control whose constructor only loads the content defined in its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Controls.Views
{
    /// <summary>
    /// Interaction logic for BuildingCanvasEditorView.xaml
    /// </summary>
    public partial class BuildingCanvasEditorView : UserControl
    {
        public BuildingCanvasEditorView()
        {
            InitializeComponent();
        }
    }
}
