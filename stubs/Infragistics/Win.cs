// Stand-in for the Infragistics WinForms shared types (Infragistics.Win): appearances, value lists
// and the enums the grid settings use, written from this program's calls.
using System.Collections.ObjectModel;
using System.Drawing;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum AutoCompleteMode { Default, Suggest }

    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    /// <summary>The values offered for a cell.</summary>
    public class ValueList
    {
        public Collection<object> ValueListItems { get; } = new Collection<object>();
    }
}
