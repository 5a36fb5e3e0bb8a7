using System.Windows.Forms.Integration;

namespace Controls
{
    /// <summary>
    /// The host of a WinForms form inside a docked WPF pane.
    /// </summary>
    public class WindowsFormsHostEx : WindowsFormsHost
    {
    }
}
