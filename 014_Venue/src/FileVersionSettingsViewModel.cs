using System;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// Edits a clone of the file version settings so that cancelling leaves the original untouched.
    /// </summary>
    public class FileVersionSettingsViewModel : ViewAware, IFileVersionSettingsViewModel
    {
        #region Fields

        private IFileVersionSettings _fileVersionSettingsOriginal;
        private IFileVersionSettings _fileVersionSettingsClone;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileVersionSettingsViewModel"/> class.
        /// </summary>
        /// <param name="fileVersionSettings">The file version settings.</param>
        /// <exception cref="System.ArgumentException">FileVersionInfoViewModel constructor</exception>
        public FileVersionSettingsViewModel(IFileVersionSettings fileVersionSettings)
        {
            // Null is rejected here because every later member dereferences the original or its
            // clone.
            if (fileVersionSettings == null)
            {
                throw new ArgumentException("FileVersionInfoViewModel constructor");
            }

            // The original is kept only to receive the edited values when SaveVenuePreferences
            // runs.
            _fileVersionSettingsOriginal = fileVersionSettings;
            InitialSettings();
        }

        #endregion

        #region Public Properties

        public bool IsFileVersionEnabled
        {
            // Reads and writes only the clone; nothing reaches the original until it is saved.
            get { return _fileVersionSettingsClone.FileVersionEnabled; }
            set
            {
                _fileVersionSettingsClone.FileVersionEnabled = value;
                NotifyOfPropertyChange(() => IsFileVersionEnabled);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the settings back to the original file version settings in the venue settings
        /// </summary>
        public void SaveVenuePreferences()
        {
            // Write the the clone values to the original file version settings
            _fileVersionSettingsOriginal.Declone(_fileVersionSettingsClone);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the initial clone from the original settings.
        /// </summary>
        private void InitialSettings()
        {
            // If Clone returns something that is not IFileVersionSettings, the clone is null and
            // property access throws.
            _fileVersionSettingsClone = _fileVersionSettingsOriginal.Clone() as IFileVersionSettings;
        }

        #endregion
    }
}
