using Caliburn.Micro;
using System.Collections.Generic;
using System.IO;
using Foundation.Enumerations;
using Foundation.Events;
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Stages of one auto save run, in order.
    /// </summary>
    public enum AutoSaveState
    {
        Starting,
        Saving,
        Completing
    }


    /// <summary>
    /// Auto save settings that are stored in the application preferences.
    /// </summary>
    public interface IAutoSaveSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether [enable automatic save].
        /// </summary>
        /// <value><c>true</c> if [enable automatic save]; otherwise, <c>false</c>.</value>
        bool EnableAutoSave { get; set; }

        /// <summary>
        /// Gets or sets the automatic save interval.
        /// </summary>
        /// <value>The automatic save interval.</value>
        ushort AutoSaveInterval { get; set; }
    }


    /// <summary>
    /// Service that saves the venue to the backup location on a timer and reacts to preference
    /// changes and new files.
    /// </summary>
    public interface IAutoSave : IAutoSaveSettings, IApplicationDependency, IDisposable, IHandle<ApplicationPreferencesEvent>, IHandle<FileNewEvent>
    {
        string FileName { get; }
        string CurrentlyLoadedVenueFileName { get; set; }
        IList<FileInfo> Files { get; }
        string LastAutoSaveFile { get; }
        /// <summary>
        /// Number of auto save files kept, read-only through this contract.
        /// </summary>
        ushort NumOfAutoSaveFiles { get; }
        string AutoSaveLocation { get; }
        /// <summary>
        /// True while the auto save timer is running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Saves the venue file to the backup location.
        /// </summary>
        /// <returns>True if the valid input is entered and the application was successfull <br /> False if the promt file input is cancled.</returns>
        [JsonApi(JsonErrorCode.AutoSaveFailed)]
        bool Save();

        /// <summary>
        /// Starts the automatic save.
        /// </summary>
        void StartAutoSave();

        /// <summary>
        /// Stops the automatic save.
        /// </summary>
        void StopAutoSave();

        /// <summary>
        /// Gets the name of the file to load from the backup directory.
        /// If the backup file is less than 7 days old - send the backup file
        /// else send the empty file to an anonymous empty venue file.
        /// </summary>
        /// <returns>A valid venue filename that is less than 7 days old</returns>
        string GetAndUpdateFileToLoadFromBackup();
    }
}
