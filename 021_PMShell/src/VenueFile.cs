using Foundation;
using Foundation.Interfaces;
using Microsoft.Win32;

namespace PMShell
{
    /// <summary>
    /// The venue file the shell works on: its name, and loading and saving it through the venue
    /// file IO, asking the user for a name where none is given. With file versions on, each save
    /// goes to the next versioned name (_V&lt;n&gt;).
    /// </summary>
    public class VenueFile : IVenueFile
    {
        private readonly IFileDialog _fileDialog;
        private readonly IFileVersionSettings _fileVersionSettings;

        public VenueFile(IVenueFileIO fileIO, IFileDialog fileDialog, IFileVersionSettings fileVersionSettings)
        {
            GuardClause.Confirm("VenueFile", fileIO, fileDialog, fileVersionSettings);
            FileIO = fileIO;
            _fileDialog = fileDialog;
            _fileVersionSettings = fileVersionSettings;
            FileName = string.Empty;
        }

        public IVenueFileIO FileIO { get; private set; }

        public string FileName { get; set; }

        public bool Load()
        {
            var fileName = _fileDialog.ShowDialog(FileDialogType.Open, FileName);
            return !string.IsNullOrEmpty(fileName) && Load(fileName);
        }

        /// <summary>
        /// A template (a file loaded from elsewhere, such as the network) does not become the
        /// file's name.
        /// </summary>
        public bool Load(string fileName, bool loadingTemplate = false)
        {
            if (FileIO.Read(fileName, loadingTemplate) != FileOperationResult.Success)
                return false;
            if (!loadingTemplate)
                FileName = fileName;
            return true;
        }

        public bool Save()
        {
            if (_fileVersionSettings.FileVersionEnabled)
                return SaveVersion(FileName);
            if (string.IsNullOrEmpty(FileName))
                return SaveAs();
            return FileIO.Write(FileName) == FileOperationResult.Success;
        }

        public bool SaveAs()
        {
            if (_fileVersionSettings.FileVersionEnabled)
                return SaveVersion(string.Empty);
            var fileName = _fileDialog.ShowDialog(FileDialogType.Save, FileName);
            return !string.IsNullOrEmpty(fileName) && Write(fileName);
        }

        /// <summary>
        /// An empty name has the file version settings ask the user for one.
        /// </summary>
        private bool SaveVersion(string fileName)
        {
            var newFileName = string.Empty;
            var saveCancelled = false;
            var versionedName = _fileVersionSettings.SaveFile(fileName, ref newFileName, ref saveCancelled);
            return !saveCancelled && Write(versionedName);
        }

        private bool Write(string fileName)
        {
            if (FileIO.Write(fileName) != FileOperationResult.Success)
                return false;
            FileName = fileName;
            return true;
        }
    }

    /// <summary>
    /// Asks the user for a venue file to open or a name to save under; empty when cancelled.
    /// </summary>
    public class FileDialog : IFileDialog
    {
        public string ShowDialog(FileDialogType type, string fileName)
        {
            var filter = string.Format("{0} files (*{1})|*{1}|All files (*.*)|*.*", TeltaNexStrings.APP_NAME, TeltaNexStrings.APP_EXTENSION);
            Microsoft.Win32.FileDialog dialog = type == FileDialogType.Save ? (Microsoft.Win32.FileDialog)new SaveFileDialog() : new OpenFileDialog();
            dialog.Filter = filter;
            dialog.DefaultExt = TeltaNexStrings.APP_EXTENSION;
            dialog.FileName = fileName ?? string.Empty;
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }
    }
}
