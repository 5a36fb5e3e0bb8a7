using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Components.Interfaces
{
    /// <summary>
    /// Adds support for showing a menu.
    /// </summary>
    public interface ISupportMenu
    {
        /// <summary>
        /// Gets the form that owns the menu.
        /// </summary>
        Form MenuForm { get; }

        /// <summary>
        /// Shows the menu.
        /// </summary>
        /// <param name="pnt">Where to show the menu.</param>
        void ShowMenu(Point pnt);
    }
}
