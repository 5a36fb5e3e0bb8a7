namespace Components.Views
{
    /// <summary>
    /// The view that shows a fader over its sub-ranged value; its look comes from the template applied to it.
    /// </summary>
    public partial class QFaderView
    {
        public QFaderView()
        {
            InitializeComponent();
        }
    }
}
