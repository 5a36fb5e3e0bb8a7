namespace Components.Views
{
    /// <summary>
    /// The view that shows the state of an indicator as a lit or unlit lamp; its look comes from the template applied to it.
    /// </summary>
    public partial class QLed
    {
        public QLed()
        {
            InitializeComponent();
        }
    }
}
