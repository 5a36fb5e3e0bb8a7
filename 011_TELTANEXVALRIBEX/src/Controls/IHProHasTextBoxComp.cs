namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing;

    /// <summary>
    /// A widget that shows an editable text box, which the keypad measures through its graphics.
    /// </summary>
    public interface IHProHasTextBoxComp
    {
        Graphics CreateGraphics();
    }
}
