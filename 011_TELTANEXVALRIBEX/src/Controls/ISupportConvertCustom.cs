namespace TELTANEX.VALRIBEX.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Gives the control saved in place of ctrl when a panel is converted to a custom panel.
    /// </summary>
    public delegate Control ConvertToCustom(Control ctrl);

    /// <summary>
    /// A widget that says how a panel's conversion to a custom panel treats it.
    /// </summary>
    public interface ISupportConvertCustom
    {
        ControlConvertCustom ConvertToCustomAction { get; set; }
        ConvertToCustom ConvertToCustomDelegate { get; set; }
    }
}
