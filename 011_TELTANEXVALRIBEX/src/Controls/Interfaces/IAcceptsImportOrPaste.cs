namespace TELTANEX.VALRIBEX.Controls.Interfaces
{
    /// <summary>A container that imported or pasted controls can be placed into.</summary>
    public interface IAcceptsImportOrPaste
    {
    }
}
