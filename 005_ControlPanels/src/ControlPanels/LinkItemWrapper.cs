using System.Windows.Controls;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// An "Add To Link" menu entry of the panel designer: the link the selected parameters join,
    /// shown by its label and the icon of its link type.
    /// </summary>
    public class LinkItemWrapper
    {
        public IHiQnetLinkObject Link { get; set; }
        public string Name { get; set; }
        public Image Icon { get; set; }
    }
}
