namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// The text box of a phone panel's editor: the panel designer lets it be deleted but neither
    /// copied nor pasted.
    /// </summary>
    public class PhoneEditorTextBox : TeltaNexTextBox
    {
    }
}
