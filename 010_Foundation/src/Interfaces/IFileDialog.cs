namespace Foundation.Interfaces
{
    public enum FileDialogType
    {
        Open,
        Save,
    }

    /// <summary>
    /// Asks the user for a file name; an empty result means the user cancelled.
    /// </summary>
    public interface IFileDialog
    {
        string ShowDialog(FileDialogType type, string fileName);
    }
}
