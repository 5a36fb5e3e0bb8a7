using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A menu item of the parameter context menu that creates a control; it tells whether one
    /// control is made per parameter (multiple) or one control for all of them.
    /// </summary>
    public class SVToolStripMenuItem : ToolStripMenuItem
    {
        public SVToolStripMenuItem(string text, Image image, bool isMultipleControl, EventHandler onClick)
            : base(text, image, onClick)
        {
            IsMultipleControl = isMultipleControl;
        }

        public bool IsMultipleControl { get; private set; }
    }
}
