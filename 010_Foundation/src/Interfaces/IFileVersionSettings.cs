using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Whether saving the venue numbers each save as a new file version; kept in the venue file.
    /// </summary>
    public interface IFileVersionSettings : IStreamXml, IDeclone, ICloneable
    {
        void RevertToDefault();
        bool FileVersionEnabled { get; set; }
        int CurrentFileVersion { get; }
        /// <summary>
        /// The next versioned name (_V&lt;n&gt;) to save the venue under, next to the given file, or
        /// from the name the user gives when there is none; saveCancelled when the user gives none.
        /// </summary>
        string SaveFile(string fileName, ref string newFileName, ref bool saveCancelled);
    }
}
