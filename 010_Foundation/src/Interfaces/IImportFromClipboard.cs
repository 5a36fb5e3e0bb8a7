namespace Foundation.Interfaces
{
    /// <summary>
    /// Importing controls from the clipboard.
    /// </summary>
    public interface IImportFromClipboard
    {
        bool CanImportFromClipboard();
        void ImportFromClipboardCommand();
    }
}
