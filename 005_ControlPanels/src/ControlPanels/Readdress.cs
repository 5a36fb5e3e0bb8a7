/*
 * Lists two readdress menu choices, selected controls or all controls, each carrying an icon
 * resource and display text through attributes.
 */
using System.ComponentModel;
using Foundation;
using Foundation.Attributes;

namespace ControlPanels
{
    /// <summary>
    /// Used to drive readdress ALL/SELECTED menu decisions
    /// </summary>
    public enum Readdress
    {
        /// <summary>
        /// Value zero, so a default Readdress value means this choice.
        /// </summary>
        [Icon("AudioArchitect", "Resources/SmallIcons/Readdress - Selected Controls.png")]
        [Description("Selected Controls")]
        SelectedControls = 0,

        [Icon("AudioArchitect", "Resources/SmallIcons/Readdress - All Controls.png")]
        [Description("All Controls")]
        AllControls = 1
    }
}
