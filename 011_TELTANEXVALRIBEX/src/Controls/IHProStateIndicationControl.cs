/*
 * Declares a contract for controls that expose settable indication items for their on and off
 * states.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing.Design;
    using System.Windows.Forms;
    using EventLog;
    using Storage;
    using global::Utilities;

    public interface IHProStateIndicationControl
    {
        /// <summary>
        /// The on/off button's setter stores a copy of the assigned item and recenters the text.
        /// </summary>
        StateIndicationItem OnStateIndicationItem { get; set; }
        StateIndicationItem OffStateIndicationItem { get; set; }
    }
}
