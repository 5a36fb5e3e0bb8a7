namespace Components.Views
{
    /// <summary>
    /// The view that shows a list control's items as a drop-down; its look comes from the template applied to it.
    /// </summary>
    public partial class QComboBox
    {
        public QComboBox()
        {
            InitializeComponent();
        }
    }
}
