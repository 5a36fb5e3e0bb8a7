namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>Where the image librarian loads an image from.</summary>
    public enum ResType
    {
        UNKNOWN,
        THIS_DLL,
        FILE,
        SPECIAL
    }
}
