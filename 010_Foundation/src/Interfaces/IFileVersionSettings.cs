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
    }
}
