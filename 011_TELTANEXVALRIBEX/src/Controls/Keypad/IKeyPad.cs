namespace TELTANEX.VALRIBEX.Controls.Keypad
{
    /// <summary>A keypad dialog: the text entered once it closes with OK.</summary>
    public interface IKeyPad
    {
        string Value { get; }
    }
}
