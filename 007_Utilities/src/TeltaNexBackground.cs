using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// The background panel of the program's WinForms dialogs; the dialog's controls sit on it.
    /// </summary>
    public class TeltaNexBackground : Panel
    {
    }
}
