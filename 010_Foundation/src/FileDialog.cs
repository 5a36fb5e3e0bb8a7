using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// The open or save dialog of the system, starting at the given file name.
    /// </summary>
    public class FileDialog : IFileDialog
    {
        public string ShowDialog(FileDialogType type, string fileName)
        {
            Microsoft.Win32.FileDialog dialog = type == FileDialogType.Save
                ? (Microsoft.Win32.FileDialog)new Microsoft.Win32.SaveFileDialog()
                : new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = fileName;
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }
    }
}
