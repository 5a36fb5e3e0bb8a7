namespace Components.Views
{
    /// <summary>
    /// The view that shows a button control bound to its state variables; its look comes from the template applied to it.
    /// </summary>
    public partial class QButton
    {
        public QButton()
        {
            InitializeComponent();
        }
    }
}
