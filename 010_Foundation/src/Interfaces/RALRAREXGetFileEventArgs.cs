using System;
using System.IO;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Ends a multiple-file download: FileStreams pairs each requested name with its contents and
    /// is null unless every file arrived.
    /// </summary>
    public class RALRAREXGetFileEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
        public Tuple<string, Stream>[] FileStreams { get; set; }
        public int NumberFilesProcessed { get; set; }
        public ulong RequestID { get; set; }
    }
}
