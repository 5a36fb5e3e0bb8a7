using System.Windows;

namespace PMComponents
{
    /// <summary>
    /// Lists the presets a send could not find, one per line.
    /// </summary>
    public partial class PresetNotFoundDialog : Window
    {
        public PresetNotFoundDialog()
        {
            InitializeComponent();
        }

        public void SetErrorStrings(string errors)
        {
            this.errors.Text = errors;
        }
    }
}
